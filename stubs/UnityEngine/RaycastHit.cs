// Stand-in for the Unity engine (UnityEngine): RaycastHit, what Collider.Raycast reports (no hit detail is kept).
namespace UnityEngine
{
	public struct RaycastHit
	{
	}
}
