// Stand-in for the Unity engine (UnityEngine): BoxCollider, a box tested in x/y only (screen-facing 2D game).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		[SerializeField]
		Vector3 sizeValue = new Vector3(1f, 1f, 1f);
		[SerializeField]
		Vector3 centerValue = new Vector3(0f, 0f, 0f);

		public Vector3 size
		{
			get { return sizeValue; }
			set { sizeValue = value; }
		}

		public Vector3 center
		{
			get { return centerValue; }
			set { centerValue = value; }
		}

		/// <summary>Hit when the ray's origin lies, in x and y, inside the box (scaled by the object's lossyScale).</summary>
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return false;
			}
			Vector3 pos = transform.position;
			Vector3 scale = transform.lossyScale;
			float cx = pos.x + centerValue.x * scale.x;
			float cy = pos.y + centerValue.y * scale.y;
			float cz = pos.z + centerValue.z * scale.z;
			float hw = System.Math.Abs(sizeValue.x * scale.x) / 2f;
			float hh = System.Math.Abs(sizeValue.y * scale.y) / 2f;
			if (System.Math.Abs(ray.origin.x - cx) > hw || System.Math.Abs(ray.origin.y - cy) > hh)
			{
				return false;
			}
			float dist = System.Math.Abs(cz - ray.origin.z);
			if (dist > distance)
			{
				return false;
			}
			hitInfo.point = new Vector3(ray.origin.x, ray.origin.y, cz);
			hitInfo.distance = dist;
			return true;
		}
	}
}
