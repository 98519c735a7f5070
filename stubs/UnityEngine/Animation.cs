// Stand-in for the Unity engine (UnityEngine): Animation, a clip holder (no pose changes).
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public AnimationClip clip;

		public bool Play()
		{
			return clip != null;
		}
	}
}
