// Stand-in for the Unity engine (UnityEngine): BoxCollider, a box tested in x/y only (screen-facing 2D game).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1f, 1f, 1f);
		public Vector3 center = new Vector3(0f, 0f, 0f);

		/// <summary>Hit when the ray's origin lies, in x and y, inside the box (scaled by the object's lossyScale) and within distance in z.</summary>
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return false;
			}
			Vector3 pos = transform.position;
			Vector3 scale = transform.lossyScale;
			float cx = pos.x + center.x * scale.x;
			float cy = pos.y + center.y * scale.y;
			float cz = pos.z + center.z * scale.z;
			float hw = System.Math.Abs(size.x * scale.x) / 2f;
			float hh = System.Math.Abs(size.y * scale.y) / 2f;
			if (System.Math.Abs(ray.origin.x - cx) > hw || System.Math.Abs(ray.origin.y - cy) > hh)
			{
				return false;
			}
			return System.Math.Abs(cz - ray.origin.z) <= distance;
		}
	}
}
