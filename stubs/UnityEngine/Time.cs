// Stand-in for the Unity engine (UnityEngine): Time, advanced by a fixed step each frame so runs repeat exactly.
namespace UnityEngine
{
	public static class Time
	{
		internal static double exactTime;
		internal static double realTime;
		static float delta;
		static int frames;
		static float maxDelta = 1f / 3f;

		internal static void Reset()
		{
			exactTime = 0;
			realTime = 0;
			delta = 0f;
			frames = 0;
			maxDelta = 1f / 3f;
		}

		/// <summary>Start of a frame: one step of EngineHost.FrameTime, at most maximumDeltaTime.</summary>
		internal static void Advance()
		{
			frames++;
			delta = System.Math.Min(EngineHost.FrameTime, maxDelta);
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

		/// <summary>Time runs at normal speed.</summary>
		public static float timeScale
		{
			get { return 1f; }
		}

		public static float maximumDeltaTime
		{
			get { return maxDelta; }
			set { maxDelta = value; }
		}
	}
}
