/*
 * Reports boost context as analytics. SetupParamsAndSend copies the BoostStatistics values and the
 * last uncompleted level into string parameters, then calls the inherited Send.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Unity.Statistics;
using UnityEngine;

internal sealed class BoostStatisticController : Statistic
{
	[SerializeField]
	private string levelParam = "level";

	[SerializeField]
	private string insideLevelParam = "InsideLevel";

    [SerializeField]
    private string lastUncompletedLevelParam = "LastUncompletedLevel";

	[SerializeField]
	private string gemsPriceParam = "GemsPrice";

    private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

    public override Dictionary<string, string> Parameters
    {
        get { return parameters; }
    }

    public void SetupParamsAndSend()
    {
        // Dictionary.Add throws on a key that is already present, so without this clear a second
        // send would fail. The serialized parameter names must also all differ.
        parameters.Clear();
		parameters.Add(levelParam, BoostStatistics.level.ToString());
		parameters.Add(insideLevelParam, BoostStatistics.insideLevel.ToString());
        parameters.Add(lastUncompletedLevelParam, THHelper.GetLastUncompletedLevel().ToString());
        parameters.Add(gemsPriceParam, BoostStatistics.gemsPrice.ToString());
        Send();
    }

    private void Start()
    {

    }
}
