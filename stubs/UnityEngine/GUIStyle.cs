// Stand-in for the Unity engine (UnityEngine): GUIStyle
namespace UnityEngine
{
	public class GUIStyle
	{
		public GUIStyleState active = new GUIStyleState();
	}
}
