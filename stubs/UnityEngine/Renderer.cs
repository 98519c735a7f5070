// Stand-in for the Unity engine (UnityEngine): Renderer, whether an object would be drawn (nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
	}
}
