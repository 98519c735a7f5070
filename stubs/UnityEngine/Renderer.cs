// Stand-in for the Unity engine (UnityEngine): Renderer, whether an object would be drawn (nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set { enabledValue = value; }
		}
	}
}
