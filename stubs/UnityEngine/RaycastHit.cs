// Stand-in for the Unity engine (UnityEngine): RaycastHit
namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
	}
}
