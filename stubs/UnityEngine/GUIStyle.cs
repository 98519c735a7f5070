// Stand-in for the Unity engine (UnityEngine): GUIStyle
namespace UnityEngine
{
	public class GUIStyle
	{
		private GUIStyleState activeState = new GUIStyleState();

		public GUIStyleState active
		{
			get { return activeState; }
			set { activeState = value; }
		}
	}
}
