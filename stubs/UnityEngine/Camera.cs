// Stand-in for the Unity engine (UnityEngine): Camera, orthographic screen/world mapping (nothing is rendered).
// The view is centred on the camera's position; orthographicSize is half the view's height in world units.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField]
		float size = 5f;
		[SerializeField]
		Rect viewRect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField]
		float aspectValue = -1f;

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

		public float orthographicSize
		{
			get { return size; }
			set { size = value; }
		}

		public Rect rect
		{
			get { return viewRect; }
			set { viewRect = value; }
		}

		float pixelWidth
		{
			get { return viewRect.width * Screen.width; }
		}

		float pixelHeight
		{
			get { return viewRect.height * Screen.height; }
		}

		/// <summary>Width over height of the view, unless set.</summary>
		public float aspect
		{
			get { return aspectValue > 0f ? aspectValue : (pixelHeight == 0f ? 1f : pixelWidth / pixelHeight); }
			set { aspectValue = value; }
		}

		/// <summary>World units per screen pixel across (x) and up (y).</summary>
		void UnitsPerPixel(out float x, out float y)
		{
			x = pixelWidth == 0f ? 0f : 2f * size * aspect / pixelWidth;
			y = pixelHeight == 0f ? 0f : 2f * size / pixelHeight;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float ux;
			float uy;
			UnitsPerPixel(out ux, out uy);
			Vector3 cam = transform.position;
			float cx = viewRect.x * Screen.width + pixelWidth / 2f;
			float cy = viewRect.y * Screen.height + pixelHeight / 2f;
			return new Vector3(cam.x + (position.x - cx) * ux, cam.y + (position.y - cy) * uy, cam.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			float ux;
			float uy;
			UnitsPerPixel(out ux, out uy);
			Vector3 cam = transform.position;
			float cx = viewRect.x * Screen.width + pixelWidth / 2f;
			float cy = viewRect.y * Screen.height + pixelHeight / 2f;
			return new Vector3(ux == 0f ? cx : cx + (position.x - cam.x) / ux, uy == 0f ? cy : cy + (position.y - cam.y) / uy, position.z - cam.z);
		}

		/// <summary>From the screen point on the camera's plane, straight ahead (+z).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
			return new Ray(origin, new Vector3(0f, 0f, 1f));
		}
	}
}
