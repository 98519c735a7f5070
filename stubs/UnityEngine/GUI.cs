// Stand-in for the Unity engine (UnityEngine): GUI (draws nothing)
namespace UnityEngine
{
	public static class GUI
	{
		public static GUISkin skin = new GUISkin();

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}
}
