// Stand-in for the Unity engine (UnityEngine): KeyCode
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Space = 32
	}
}
