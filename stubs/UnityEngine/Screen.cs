// Stand-in for the Unity engine (UnityEngine): Screen
namespace UnityEngine
{
	/// <summary>Pixel size of the (absent) screen; EngineHost.Reset sets 640x960 again.</summary>
	public static class Screen
	{
		public static int width = 640;
		public static int height = 960;
	}
}
