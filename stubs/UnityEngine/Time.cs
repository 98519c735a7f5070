// Stand-in for the Unity engine (UnityEngine): Time, advanced by a fixed step each frame so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		internal static double exactTime;
		internal static double realTime;
		static float delta;
		static int frames;
		static float scale = 1f;
		static float maxDelta = 1f / 3f;

		internal static void Reset()
		{
			exactTime = 0;
			realTime = 0;
			delta = 0f;
			frames = 0;
			scale = 1f;
			maxDelta = 1f / 3f;
		}

		/// <summary>Start of a frame: one step of EngineHost.FrameTime, scaled by timeScale.</summary>
		internal static void Advance()
		{
			frames++;
			delta = System.Math.Min(EngineHost.FrameTime, maxDelta) * scale;
			exactTime += delta;
			realTime += EngineHost.FrameTime;
		}

		public static float time
		{
			get { return (float)exactTime; }
		}

		public static float deltaTime
		{
			get { return delta; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)realTime; }
		}

		public static int frameCount
		{
			get { return frames; }
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		public static float maximumDeltaTime
		{
			get { return maxDelta; }
			set { maxDelta = value; }
		}
	}
}
