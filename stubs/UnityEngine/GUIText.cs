// Stand-in for the Unity engine (UnityEngine): GUIText, a screen text label's string (nothing is drawn).
namespace UnityEngine
{
	public class GUIText : Behaviour
	{
		public string text = "";
	}
}
