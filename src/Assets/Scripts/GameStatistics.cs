/*
 * Keeps static per-level counters that the game statistics controller reads. Reset logs, restarts
 * the play timer and returns every counter to its starting value, with levelNum set to -1.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
	internal static class GameStatistics
	{
		private static float _beginTime;

		static GameStatistics()
		{
			_beginTime = Time.time;
			Reset();
		}

		public static void Reset()
        {
            Debug.Log("Resetting game statistics...");
			_beginTime = Time.time;
		    levelNum = -1;
		    Win = false;
		    NumberMovesTaken = 0;
		    NumberBoostsPurchased = 0;
		    NumberBoostsUsed = 0;
		    UserScore = 0;
		    Count5ExtraMovesUsed = 0;
		}

        public static int levelNum { get; set; }

		public static Boolean Win { get; set; }

		public static int NumberMovesTaken
		{
            get;
            set;
		}

		public static int NumberBoostsPurchased
		{
            get;
            set;
		}

		public static int NumberBoostsUsed
		{
            get;
            set;
		}

		public static int TimePlayed
		{
            // Whole seconds since the last Reset, rounded down. Example: a begin time of 2.0 and a
            // current time of 7.9 give 5.
            get { return Mathf.FloorToInt(Time.time - _beginTime); }
		}

		public static int UserScore
		{
            get;
            set;
		}

		public static int Count5ExtraMovesUsed
		{
            get;
            set;
		}
	}
}
