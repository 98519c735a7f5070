// Stand-in for the Unity engine (UnityEngine): LineRenderer, the points of a line (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class LineRenderer : Renderer
	{
		internal readonly List<Vector3> points = new List<Vector3>();

		public void SetPosition(int index, Vector3 position)
		{
			while (points.Count <= index)
			{
				points.Add(new Vector3(0f, 0f, 0f));
			}
			points[index] = position;
		}
	}
}
