// Stand-in for the Unity engine (UnityEngine): LineRenderer, a line's points (nothing is drawn or kept).
namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		public void SetPosition(int index, Vector3 position)
		{
		}
	}
}
