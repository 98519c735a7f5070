// Stand-in for the Unity engine (UnityEngine): Random
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random generator = new System.Random();

		public static int seed
		{
			set { generator = new System.Random(value); }
		}

		/// <summary>min..max-1; min when the range is empty.</summary>
		public static int Range(int min, int max)
		{
			return min >= max ? min : generator.Next(min, max);
		}

		/// <summary>min..max, both inclusive.</summary>
		public static float Range(float min, float max)
		{
			return min + (float)(generator.Next() / (double)(int.MaxValue - 1) * (max - min));
		}
	}
}
