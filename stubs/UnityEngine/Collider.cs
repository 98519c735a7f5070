// Stand-in for the Unity engine (UnityEngine): Collider, a tap area that can be switched off.
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField]
		bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set { enabledValue = value; }
		}

		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
