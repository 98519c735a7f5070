/*
 * Reports purchase analytics when SetupParamsAndSend is called. The four purchase counts go in
 * only when nonzero, while the last uncompleted level, current lives, gems and the profile's
 * Facebook id are always added before Send.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Unity.Statistics;
using UnityEngine;

internal sealed class IAPStatisticController : Statistic
{
	[SerializeField]
	private string buyGemsParam = "BuyGems";

	[SerializeField]
	private string buyLivesParam = "BuyLives";

	[SerializeField]
	private string buyMovesParam = "BuyMoves";

	[SerializeField]
	private string buyTimeParam = "BuyTime";

    [SerializeField]
    private string lastUncompletedLevel = "LastUncompletedLevel";

	[SerializeField]
	private string curLives = "CurLives";

	[SerializeField]
	private string curGems = "CurGems";

    [SerializeField]
    private string facebookId = "FacebooID";

    private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

    public override Dictionary<string, string> Parameters
    {
        get { return parameters; }
    }

    public void SetupParamsAndSend()
    {
        parameters.Clear();
		// A zero count leaves its key out entirely, so the receiver sees only the kinds that were
		// bought. With nothing bought, just the four profile entries are sent.
		if (IAPStatistics.buyGems != 0)
		{
			parameters.Add(buyGemsParam, IAPStatistics.buyGems.ToString());
		}
		if (IAPStatistics.buyLives != 0)
		{
			parameters.Add(buyLivesParam, IAPStatistics.buyLives.ToString());
		}
		if (IAPStatistics.buyMoves != 0)
		{
			parameters.Add(buyMovesParam, IAPStatistics.buyMoves.ToString());
		}
		if (IAPStatistics.buyTime != 0)
		{
			parameters.Add(buyTimeParam, IAPStatistics.buyTime.ToString());
        }
        parameters.Add(lastUncompletedLevel, THHelper.GetLastUncompletedLevel().ToString());
		// Lives and gems are read from the profile at send time, not from the IAPStatistics
		// curLives and curGems properties.
		parameters.Add(curLives, Data.Instance.profileData.lives.ToString());
        parameters.Add(curGems, Data.Instance.profileData.gems.ToString());
        parameters.Add(facebookId, Data.Instance.profileData.FacebookId);
        Send();
    }

    private void Start()
    {

    }
}
