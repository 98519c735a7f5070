// Stand-in for the Unity engine (UnityEngine): the world's internal state and the rules that call into scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly HashSet<Object> dying = new HashSet<Object>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

		/// <summary>While above zero (a scene being built) Awake/OnEnable wait until the build ends.</summary>
		internal static int suspended;

		internal static void Clear()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			objects.Clear();
			pendingDestroy.Clear();
			dying.Clear();
			Coroutine.running.Clear();
			suspended = 0;
		}

		internal static void LogException(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			Debug.LogError(e.ToString());
		}

		// ---- script methods ----

		/// <summary>A method of the script by name, private and base-class ones included (not engine ones).</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				methods[type] = byName;
			}
			MethodInfo found;
			if (byName.TryGetValue(name, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						if (found == null || m.GetParameters().Length < found.GetParameters().Length)
						{
							found = m;
						}
					}
				}
			}
			byName[name] = found;
			return found;
		}

		/// <summary>Calls the method; an exception is logged and ends only this call.</summary>
		internal static object Invoke(Component target, MethodInfo method, object value)
		{
			try
			{
				ParameterInfo[] ps = method.GetParameters();
				object[] args = null;
				if (ps.Length == 1)
				{
					object arg = value;
					Type pt = ps[0].ParameterType;
					if (arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible)
					{
						arg = Convert.ChangeType(arg, pt, System.Globalization.CultureInfo.InvariantCulture);
					}
					else if (arg == null && pt.IsValueType)
					{
						arg = Activator.CreateInstance(pt);
					}
					args = new object[] { arg };
				}
				return method.Invoke(target, args);
			}
			catch (Exception e)
			{
				LogException(e);
				return null;
			}
		}

		/// <summary>Calls a script callback by name if the script has it; a returned IEnumerator runs as a coroutine.</summary>
		internal static bool Call(Component target, string name, object value)
		{
			MethodInfo method = FindMethod(target.GetType(), name);
			if (method == null)
			{
				return false;
			}
			// Any callback that returns an IEnumerator is run as a coroutine here, Awake and
			// Update included, while Unity does not run those two as coroutines.
			IEnumerator routine = Invoke(target, method, value) as IEnumerator;
			if (routine != null && target is MonoBehaviour && !target.destroyed)
			{
				Coroutine.Start((MonoBehaviour)target, routine, null);
			}
			return true;
		}

		internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
		{
			if (!go.IsLive)
			{
				return;
			}
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour && !c.destroyed)
				{
					received |= Call(c, name, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}

		/// <summary>Sends a callback to every script on live objects.</summary>
		internal static void Broadcast(string name, object value)
		{
			foreach (MonoBehaviour mb in LiveScripts())
			{
				if (!mb.destroyed && mb.gameObject.IsLive)
				{
					Call(mb, name, value);
				}
			}
		}

		internal static List<MonoBehaviour> LiveScripts()
		{
			List<MonoBehaviour> result = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.IsLive)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour)
					{
						result.Add((MonoBehaviour)c);
					}
				}
			}
			return result;
		}

		// ---- lifecycle ----

		/// <summary>Awake (once) and OnEnable (if enabled) for a component on a live object.</summary>
		internal static void Activate(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || suspended > 0 || mb.destroyed || !mb.gameObject.IsLive)
			{
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.enabledValue && !mb.enableSent && !mb.destroyed && mb.gameObject.IsLive)
			{
				mb.enableSent = true;
				Call(mb, "OnEnable", null);
			}
		}

		static void Deactivate(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && mb.enableSent)
			{
				mb.enableSent = false;
				Call(mb, "OnDisable", null);
			}
		}

		/// <summary>Awake/OnEnable for every live component still waiting (after a scene build).</summary>
		internal static void ActivateAll()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.IsLive)
				{
					foreach (Component c in go.components.ToArray())
					{
						Activate(c);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.destroyed || b.owner == null || !b.owner.IsLive)
			{
				return;
			}
			if (b.enabledValue)
			{
				Activate(b);
			}
			else
			{
				Deactivate(b);
			}
		}

		/// <summary>Runs a change of activity or parent, then sends Awake/OnEnable/OnDisable to what became (in)active.</summary>
		internal static void ChangeHierarchy(GameObject go, Action change)
		{
			List<GameObject> subtree = go.transform.Subtree();
			bool[] before = new bool[subtree.Count];
			for (int i = 0; i < subtree.Count; i++)
			{
				before[i] = subtree[i].IsLive;
			}
			change();
			for (int i = 0; i < subtree.Count; i++)
			{
				if (before[i] && !subtree[i].IsLive)
				{
					Coroutine.StopAllOn(subtree[i]);
					foreach (Component c in subtree[i].components.ToArray())
					{
						Deactivate(c);
					}
				}
			}
			for (int i = 0; i < subtree.Count; i++)
			{
				if (!before[i] && subtree[i].IsLive)
				{
					foreach (Component c in subtree[i].components.ToArray())
					{
						Activate(c);
					}
				}
			}
		}

		// ---- destroying ----

		internal static void ScheduleDestroy(Object obj)
		{
			if (obj)
			{
				pendingDestroy.Add(obj);
			}
		}

		/// <summary>Destroys what was scheduled before (frame end).</summary>
		internal static void DestroyPending()
		{
			Object[] due = pendingDestroy.ToArray();
			pendingDestroy.Clear();
			foreach (Object obj in due)
			{
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj || dying.Contains(obj))
			{
				return;
			}
			dying.Add(obj);
			try
			{
				if (obj is GameObject)
				{
					DestroyGameObject((GameObject)obj);
				}
				else if (obj is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed.");
				}
				else if (obj is Component)
				{
					Component c = (Component)obj;
					Deactivate(c);
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken)
					{
						Call(mb, "OnDestroy", null);
					}
					c.owner.components.Remove(c);
					c.destroyed = true;
					if (mb != null)
					{
						Coroutine.Stop(mb, null);
					}
				}
				else
				{
					obj.destroyed = true;
				}
			}
			finally
			{
				dying.Remove(obj);
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> subtree = go.transform.Subtree();
			foreach (GameObject g in subtree)
			{
				foreach (Component c in g.components.ToArray())
				{
					Deactivate(c);
				}
			}
			foreach (GameObject g in subtree)
			{
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && !mb.destroyed)
					{
						Call(mb, "OnDestroy", null);
					}
				}
			}
			go.transform.SetParentRaw(null);
			foreach (GameObject g in go.transform.Subtree())
			{
				g.destroyed = true;
				foreach (Component c in g.components)
				{
					c.destroyed = true;
				}
				objects.Remove(g);
				Coroutine.StopAllOn(g);
			}
		}

		// ---- finding ----

		internal static GameObject FindByPath(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			bool rooted = path.StartsWith("/");
			string[] parts = path.TrimStart('/').Split('/');
			foreach (GameObject go in objects)
			{
				if (go.name != parts[parts.Length - 1] || !go.IsLive)
				{
					continue;
				}
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!rooted || t.parent == null))
				{
					return go;
				}
			}
			return null;
		}

		internal static Type FindComponentType(string name)
		{
			Type found;
			if (componentTypes.TryGetValue(name, out found))
			{
				return found;
			}
			List<Assembly> assemblies = new List<Assembly>();
			assemblies.Add(typeof(Engine).Assembly);
			assemblies.AddRange(AppDomain.CurrentDomain.GetAssemblies());
			foreach (Assembly a in assemblies)
			{
				Type[] types;
				try
				{
					types = a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
					{
						componentTypes[name] = t;
						return t;
					}
				}
			}
			return null;
		}

		/// <summary>The types named by [RequireComponent] on the class and its bases.</summary>
		internal static List<Type> RequiredComponents(Type type)
		{
			List<Type> result = new List<Type>();
			foreach (RequireComponent attribute in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only the first type of each attribute is read here, while Unity's
				// RequireComponent can name up to three types and adds all of them.
				if (!result.Contains(attribute.m_Type0))
				{
					result.Add(attribute.m_Type0);
				}
			}
			return result;
		}
	}
}
