/*
 * Keeps static purchase counters plus the current lives and gems. The static constructor calls
 * Reset, so every value starts at zero and Reset puts them back there.
 */
using UnityEngine;

namespace Assets.Scripts
{
	internal static class IAPStatistics
	{
		static IAPStatistics()
		{
			Reset();
		}

		public static void Reset()
        {
            Debug.Log("Resetting iap statistics...");
			buyGems = 0;
			buyLives = 0;
			buyMoves = 0;
			buyTime = 0;
			curLives = 0;
            curGems = 0;
			
		}

		public static int buyGems { get; set; }
		public static int buyLives { get; set; }
		public static int buyMoves { get; set; }
		public static int buyTime { get; set; }
		public static int curLives { get; set; }
        public static int curGems { get; set; }
		
	}
}
