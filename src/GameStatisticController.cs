/*
 * Sends one end-of-level analytics event as soon as the component starts. Start fills the
 * parameters from GameStatistics and the player profile and calls Send, so the counters must be
 * set before this component becomes active.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Unity.Statistics;
using UnityEngine;

internal sealed class GameStatisticController : Statistic
{
	[SerializeField]
	private string levelNumber = "levelNumber";

	[SerializeField]
	private string winParam = "Win";

	[SerializeField]
	private string numberMovesTakenParam = "NumberOfMovesTaken";

	[SerializeField]
	private string numberBoostsPurchasedDuringLevel = "NumberBoostsPurchasedDuringLevel";

	[SerializeField]
	private string numberBoostsUsedDuringLevel = "NumberBoostsUsedDuringLevel";

	[SerializeField]
	private string gemsAtEndLevel = "GemsAtEndLevel";

	[SerializeField]
	private string levelScore = "LevelScore";

	[SerializeField]
	private string count5ExtraMovesUsed = "Count5ExtraMovesUsed";

	[SerializeField]
	private string facebookId = "FacebooID";

	private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

	public override Dictionary<string, string> Parameters
	{
		get { return parameters; }
	}

	private void Start()
	{
		// Dictionary.Add throws on a duplicate key, so the dictionary is emptied first and the
		// inspector-set parameter names must be distinct.
		parameters.Clear();
		parameters.Add(levelNumber, GameStatistics.levelNum.ToString());
		parameters.Add(winParam, GameStatistics.Win.ToString());
		parameters.Add(numberMovesTakenParam, GameStatistics.NumberMovesTaken.ToString());
		parameters.Add(numberBoostsPurchasedDuringLevel, GameStatistics.NumberBoostsPurchased.ToString());
		parameters.Add(numberBoostsUsedDuringLevel, GameStatistics.NumberBoostsUsed.ToString());
        // Gems come from the live profile, not from GameStatistics, so this is the balance at the
        // moment Start runs.
        parameters.Add(gemsAtEndLevel, Data.Instance.profileData.gems.ToString());
		parameters.Add(levelScore, GameStatistics.UserScore.ToString());
		parameters.Add(count5ExtraMovesUsed, GameStatistics.Count5ExtraMovesUsed.ToString());
		parameters.Add(facebookId, Data.Instance.profileData.FacebookId);
        Send();
    }
}
