// Stand-in for the Unity engine (UnityEngine): GUILayout (draws nothing)
namespace UnityEngine
{
	public static class GUILayout
	{
		public static void Label(string text)
		{
		}
	}
}
