// Stand-in for the Unity engine (UnityEngine): Collider, a tap area that can be switched off.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
