// Stand-in for the Unity engine (UnityEngine): AudioClip, a sound's length (nothing is played).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal float lengthValue = 1f;

		public float length
		{
			get { return lengthValue; }
		}
	}
}
