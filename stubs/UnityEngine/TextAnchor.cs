// Stand-in for the Unity engine (UnityEngine): TextAnchor
namespace UnityEngine
{
	public enum TextAnchor
	{
		MiddleLeft = 3,
		MiddleCenter = 4
	}
}
