// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object (name, destroyed = null, copies, destroys).
using System;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object))
			{
				return false;
			}
			return CompareBaseObjects(this, other as Object);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool CompareBaseObjects(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y)
		{
			return CompareBaseObjects(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !CompareBaseObjects(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return (object)exists != null && !exists.destroyed;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			Engine.ScheduleDestroy(obj);
		}

		public static void DestroyObject(Object obj)
		{
			Engine.ScheduleDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// allowDestroyingAssets is ignored here, and the object is destroyed at once either
			// way; Unity refuses to destroy an asset unless it is true.
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Engine.objects)
			{
				if (!go.IsLive)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					return go;
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
					{
						return c;
					}
				}
			}
			return null;
		}
	}
}
