// Stand-in for the Unity engine (UnityEngine): Camera, orthographic screen/world mapping (nothing is rendered).
// The view is centred on the camera's position; orthographicSize is half the view's height in world units.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged "MainCamera" on a live object.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
				{
					if (go.tag == "MainCamera" && go.IsLive)
					{
						foreach (Component c in go.components)
						{
							Camera cam = c as Camera;
							if (cam != null && cam.enabled)
							{
								return cam;
							}
						}
					}
				}
				return null;
			}
		}

		float pixelWidth
		{
			get { return rect.width * Screen.width; }
		}

		float pixelHeight
		{
			get { return rect.height * Screen.height; }
		}

		/// <summary>Width over height of the view.</summary>
		public float aspect
		{
			get { return pixelHeight == 0f ? 1f : pixelWidth / pixelHeight; }
		}

		/// <summary>World units per screen pixel across (ux) and up (uy), and the view's centre in screen pixels.</summary>
		void Mapping(out float ux, out float uy, out float cx, out float cy)
		{
			ux = pixelWidth == 0f ? 0f : 2f * orthographicSize * aspect / pixelWidth;
			uy = pixelHeight == 0f ? 0f : 2f * orthographicSize / pixelHeight;
			cx = rect.x * Screen.width + pixelWidth / 2f;
			cy = rect.y * Screen.height + pixelHeight / 2f;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float ux, uy, cx, cy;
			Mapping(out ux, out uy, out cx, out cy);
			Vector3 cam = transform.position;
			return new Vector3(cam.x + (position.x - cx) * ux, cam.y + (position.y - cy) * uy, cam.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float ux, uy, cx, cy;
			Mapping(out ux, out uy, out cx, out cy);
			Vector3 cam = transform.position;
			return new Vector3(ux == 0f ? cx : cx + (position.x - cam.x) / ux, uy == 0f ? cy : cy + (position.y - cam.y) / uy, position.z - cam.z);
		}

		/// <summary>From the screen point on the camera's plane, straight ahead (+z).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Ray ray = new Ray();
			ray.origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return ray;
		}
	}
}
