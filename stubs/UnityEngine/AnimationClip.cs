// Stand-in for the Unity engine (UnityEngine): AnimationClip, an animation's length.
namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
	}
}
