// Stand-in for the Unity engine (UnityEngine): Ray, its origin (colliders are hit straight ahead, +z).
namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
	}
}
