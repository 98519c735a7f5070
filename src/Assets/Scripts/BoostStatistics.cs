/*
 * Holds boost-purchase context in static properties. The static constructor and Reset both zero
 * the level and gems price and clear insideLevel.
 */
using UnityEngine;
using System;

namespace Assets.Scripts
{
	internal static class BoostStatistics
	{
		static BoostStatistics()
		{
			Reset();
		}

		public static void Reset()
        {
            Debug.Log("Resetting boost statistics...");
			level = 0;
			insideLevel = false;
			gemsPrice = 0;
		}

		public static int level { get; set; }
		public static Boolean insideLevel { get; set; }
		public static int gemsPrice { get; set; }
	}
}
