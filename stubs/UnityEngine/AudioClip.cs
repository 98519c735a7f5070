// Stand-in for the Unity engine (UnityEngine): AudioClip, a sound's length (nothing is played).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		/// <summary>Every sound lasts one second.</summary>
		public float length
		{
			get { return 1f; }
		}
	}
}
