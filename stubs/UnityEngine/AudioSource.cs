// Stand-in for the Unity engine (UnityEngine): AudioSource, a player's settings (no sound is made).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}
