// Stand-in for the Unity engine (UnityEngine): WaitForSeconds, a coroutine wait of game time.
namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
