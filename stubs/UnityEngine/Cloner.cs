// Stand-in for the Unity engine (UnityEngine): Instantiate's deep copy of a GameObject hierarchy and its components.
// Copies what the engine would serialize: public or [SerializeField] instance fields, not [NonSerialized],
// readonly or static ones; references to objects inside the copied hierarchy point at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (!original)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			// Any other Object, such as a material or a ScriptableObject, comes back as the
			// original itself here, unlike Unity, which returns a new copy.
			if (source == null)
			{
				return original;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
				}
			}
			copy.name = source.name + "(Clone)";
			if (place)
			{
				copy.transform.position = position;
				copy.transform.rotation = rotation;
			}
			else
			{
				copy.transform.position = source.transform.position;
				copy.transform.rotation = source.transform.rotation;
			}
			copy.transform.localScale = source.transform.localScale;
			foreach (GameObject go in copy.transform.Subtree())
			{
				if (go.IsLive)
				{
					foreach (Component c in go.components.ToArray())
					{
						Engine.Activate(c);
					}
				}
			}
			return original is Component ? (Object)map[original] : copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.activeSelfValue = source.activeSelfValue;
			copy.transform.SetParentRaw(parent);
			map[source] = copy;
			foreach (Component c in source.components)
			{
				map[c] = c is Transform ? copy.transform : copy.AttachNew(c.GetType());
			}
			foreach (Transform child in source.transform.children)
			{
				CopyTree(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serialized(f.FieldType))
					{
						continue;
					}
					f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
				}
			}
		}

		/// <summary>Whether the engine would keep a field of this type.</summary>
		static bool Serialized(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			// Jagged arrays and lists of lists pass this check and are copied, unlike Unity, which
			// does not serialize nested collections.
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Serialized(t.GetGenericArguments()[0]);
			}
			if (t.IsValueType)
			{
				return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			}
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
				&& !(t.Namespace != null && t.Namespace.StartsWith("System"));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null field of a serializable class type stays null in the copy, unlike Unity,
			// whose serializer fills it with a new instance.
			if (value == null)
			{
				return null;
			}
			if (value is Object)
			{
				Object mapped;
				return map.TryGetValue((Object)value, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			if (type.IsValueType || value is string)
			{
				return value;
			}
			if (type.IsArray)
			{
				Array source = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					copy.SetValue(CopyValue(source.GetValue(i), map, depth), i);
				}
				return copy;
			}
			if (value is IList)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					copy.Add(CopyValue(item, map, depth));
				}
				return copy;
			}
			if (depth >= 7)
			{
				return null;
			}
			object made;
			try
			{
				made = Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return value;
			}
			CopyFields(value, made, type, map, depth + 1);
			return made;
		}
	}
}
