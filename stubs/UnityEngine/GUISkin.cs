// Stand-in for the Unity engine (UnityEngine): GUISkin
namespace UnityEngine
{
	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}
}
