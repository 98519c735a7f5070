// Stand-in for the Unity engine (UnityEngine): Transform, place in the hierarchy and position.
// Kept simple: world position = parent's world position + localPosition scaled by the parent's lossyScale;
// rotations are stored but do not turn child positions (rotation = parent rotation * localRotation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentValue;

		internal Transform()
		{
		}

		[SerializeField]
		Vector3 localPositionValue = new Vector3(0f, 0f, 0f);
		[SerializeField]
		Quaternion localRotationValue = Quaternion.identity;
		[SerializeField]
		Vector3 localScaleValue = new Vector3(1f, 1f, 1f);

		public Vector3 localPosition
		{
			get { return localPositionValue; }
			set { localPositionValue = value; }
		}

		public Quaternion localRotation
		{
			get { return localRotationValue; }
			set { localRotationValue = value; }
		}

		public Vector3 localScale
		{
			get { return localScaleValue; }
			set { localScaleValue = value; }
		}

		internal Vector3 lossyScale
		{
			// Scales multiply per axis here; Unity's lossyScale is also skewed by rotated parents,
			// so the two differ once a parent is rotated.
			get { return parentValue == null ? localScaleValue : Mul(parentValue.lossyScale, localScaleValue); }
		}

		public Vector3 position
		{
			get { return parentValue == null ? localPositionValue : Add(parentValue.position, Mul(parentValue.lossyScale, localPositionValue)); }
			set { localPositionValue = parentValue == null ? value : Div(Sub(value, parentValue.position), parentValue.lossyScale); }
		}

		internal Quaternion rotation
		{
			get { return parentValue == null ? localRotationValue : Compose(parentValue.rotation, localRotationValue); }
			set { localRotationValue = parentValue == null ? value : Compose(Inverse(parentValue.rotation), value); }
		}

		/// <summary>Setting keeps the world position and scale, as the engine does.</summary>
		public Transform parent
		{
			get { return parentValue; }
			set
			{
				if (ReferenceEquals(value, parentValue))
				{
					return;
				}
				for (Transform t = value; t != null; t = t.parentValue)
				{
					if (ReferenceEquals(t, this))
					{
						Debug.LogError("Cannot parent a transform under itself");
						return;
					}
				}
				Vector3 worldPosition = position;
				Vector3 worldScale = lossyScale;
				Quaternion worldRotation = rotation;
				Engine.ChangeHierarchy(gameObject, delegate { SetParentRaw(value); });
				position = worldPosition;
				localScaleValue = value == null ? worldScale : Div(worldScale, value.lossyScale);
				rotation = worldRotation;
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if (parentValue != null)
			{
				parentValue.children.Remove(this);
			}
			parentValue = value;
			if (value != null)
			{
				value.children.Add(this);
			}
		}

		internal Transform root
		{
			get { return parentValue == null ? this : parentValue.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			// An index outside 0..childCount-1 throws the list's ArgumentOutOfRangeException,
			// where Unity throws a UnityException.
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(children).GetEnumerator();
		}

		public Transform Find(string name)
		{
			return Find(this, name.Split('/'), 0);
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		static Transform Find(Transform from, string[] parts, int index)
		{
			if (index == parts.Length)
			{
				return from;
			}
			foreach (Transform child in from.children)
			{
				if (child.name == parts[index])
				{
					Transform found = Find(child, parts, index + 1);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		public void Translate(float x, float y, float z)
		{
			// Moves along world axes, while Unity's Translate with no Space moves along the
			// transform's own rotated axes, so the two agree only while rotation is identity.
			position = Add(position, new Vector3(x, y, z));
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRotationValue = Compose(localRotationValue, Euler(xAngle, yAngle, zAngle));
		}

		/// <summary>This object and all below it, parents first.</summary>
		internal List<GameObject> Subtree()
		{
			List<GameObject> result = new List<GameObject>();
			AddSubtree(result);
			return result;
		}

		void AddSubtree(List<GameObject> result)
		{
			result.Add(gameObject);
			foreach (Transform child in children)
			{
				child.AddSubtree(result);
			}
		}

		static Vector3 Add(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		static Vector3 Sub(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		static Vector3 Mul(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		static Quaternion Compose(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		/// <summary>The engine's order: z, then x, then y (degrees).</summary>
		static Quaternion Euler(float x, float y, float z)
		{
			double d = System.Math.PI / 360.0;
			Quaternion qx = new Quaternion((float)System.Math.Sin(x * d), 0f, 0f, (float)System.Math.Cos(x * d));
			Quaternion qy = new Quaternion(0f, (float)System.Math.Sin(y * d), 0f, (float)System.Math.Cos(y * d));
			Quaternion qz = new Quaternion(0f, 0f, (float)System.Math.Sin(z * d), (float)System.Math.Cos(z * d));
			return Compose(Compose(qy, qx), qz);
		}
	}
}
