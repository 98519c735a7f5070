/*
 * Collects the slot machine counters held in SlotMachineStatistics into a string dictionary and
 * hands it to the base Statistic's Send once, when the component starts. SlotMachineStatistics is
 * static, shared state that other code writes and this controller only reads. Five entries are
 * always added and the three won counters only when nonzero, so each send carries five to eight
 * parameters.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts;

internal sealed class SlotMachineStatisticController : Assets.Scripts.Unity.Statistics.Statistic
{
	/// <summary>
	/// Key names can be edited in the inspector, but they must stay distinct: Dictionary.Add in
	/// SetupParamsAndSend throws on a duplicate key.
	/// </summary>
	[SerializeField]
	private string freeSpinsParam = "freeSpins";
	
	[SerializeField]
	private string gemsParam = "gems";
	
	[SerializeField]
	private string livesParam = "lives";
	
	[SerializeField]
	private string curLevelParam = "curLevel";
	
	[SerializeField]
	private string gemsWonParam = "gemsWon";
	
	[SerializeField]
	private string livesWonParam = "livesWon";

    [SerializeField]
	private string spinsWonParam = "spinsWon";
	
	[SerializeField]
	private string facebookIdParam = "facebookId";
	
	/// <summary>
	/// Reused across sends and cleared at the start of each one, so Parameters only ever shows the
	/// latest send.
	/// </summary>
	private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

	public override Dictionary<string, string> Parameters
	{
		get
		{
			return this.parameters;
		}
	}

	public void SetupParamsAndSend()
	{
		// Clearing first is required, because Add would throw on any key left over from a previous
		// send.
		this.parameters.Clear();
		this.parameters.Add(freeSpinsParam, SlotMachineStatistics.freeSpins.ToString());
		this.parameters.Add(gemsParam, SlotMachineStatistics.gems.ToString());
		this.parameters.Add(livesParam, SlotMachineStatistics.lives.ToString());
		this.parameters.Add(curLevelParam, SlotMachineStatistics.curLevel.ToString());
		
		// A zero won counter is left out, e.g. gemsWon 0 and livesWon 3 give a livesWon entry but
		// no gemsWon entry.
		if (SlotMachineStatistics.gemsWon != 0)
		{
			this.parameters.Add(gemsWonParam, SlotMachineStatistics.gemsWon.ToString());
		}
		
		if (SlotMachineStatistics.livesWon != 0)
		{
			this.parameters.Add(livesWonParam, SlotMachineStatistics.livesWon.ToString());
		}

        if (SlotMachineStatistics.spinsWon != 0){
            this.parameters.Add(spinsWonParam, SlotMachineStatistics.spinsWon.ToString());
        }
		
		this.parameters.Add(facebookIdParam, SlotMachineStatistics.facebookId.ToString());
		
		// Runs only after every entry has been added, so the dictionary is complete when Send is
		// called.
		this.Send();
	}

	// Use this for initialization
	void Start () {
	
		this.SetupParamsAndSend();
	}
}

namespace Assets.Scripts
{
	internal static class SlotMachineStatistics
	{
		public static int freeSpins { get; set; }
		public static int gems { get; set; }
		public static int lives { get; set; }
		public static int curLevel { get; set; }
		public static int gemsWon { get; set; }
		public static int livesWon { get; set; }
        public static int spinsWon { get; set; }
		public static string facebookId { get; set; }

		/// <summary>
		/// Runs Reset before first access, so counters start at 0 and facebookId starts as an empty
		/// string rather than null.
		/// </summary>
		static SlotMachineStatistics()
		{
			SlotMachineStatistics.Reset();
		}
		
		public static void Reset()
		{
		    Debug.Log("Resetting slot statistics...");
            freeSpins = 0;
			gems = 0;
			lives = 0;
			curLevel = 0;
			gemsWon = 0;
			livesWon = 0;
            spinsWon = 0;
            facebookId = string.Empty;
		}
	}
}
