// Stand-in for the Unity engine (UnityEngine): EngineHost, the host's side (frames, scenes, prefabs, input, pause/quit).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static string dataPath;

		/// <summary>Time.deltaTime; Time.time advances by it at the start of each frame.</summary>
		public static float FrameTime = 1f / 30f;

		/// <summary>Every Application.OpenURL call, in order (nothing is opened).</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;

		/// <summary>Application.persistentDataPath; setting it re-reads PlayerPrefs from there.</summary>
		public static string PersistentDataPath
		{
			get { return dataPath; }
			set
			{
				dataPath = value;
				PlayerPrefs.Reload();
			}
		}

		/// <summary>A fresh world: every object gone (no callbacks), scenes/prefabs cleared, Time 0 (FrameTime 1/30), input cleared, no level.</summary>
		public static void Reset()
		{
			FrameTime = 1f / 30f;
			Engine.Clear();
			Resources.Clear();
			scenes.Clear();
			Time.Reset();
			Input.Reset();
			Application.level = -1;
			Application.levelName = "";
			Application.hasPending = false;
			Application.targetFrameRate = -1;
			OpenedUrls.Clear();
			QuitRequested = false;
			Screen.width = 640;
			Screen.height = 960;
			PlayerPrefs.Reload();
		}

		/// <summary>build() makes the scene's objects when it loads; the build index is the registration order.</summary>
		public static void RegisterScene(string name, Action build)
		{
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static int SceneIndex(string name)
		{
			return scenes.FindIndex(delegate(KeyValuePair<string, Action> s) { return s.Key == name; });
		}

		internal static string SceneName(int index)
		{
			return index >= 0 && index < scenes.Count ? scenes[index].Key : "";
		}

		/// <summary>A new asset root that Resources.Load(path) returns; it and all under it stay outside the scene.</summary>
		public static GameObject CreatePrefab(string path)
		{
			GameObject root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
			root.isAssetRoot = true;
			Resources.prefabs[path] = root;
			return root;
		}

		/// <summary>Loads a scene at once (the player's first scene): LoadLevel, then the frame end's switch.</summary>
		public static void LoadScene(string name)
		{
			Application.LoadLevel(name);
			Engine.DestroyPending();
			SwitchLevel();
		}

		/// <summary>One frame: Time; Start; Update; coroutines; OnGUI; destroys; then a pending LoadLevel.</summary>
		public static void Frame()
		{
			Time.Advance();
			Input.NextFrame();
			for (int pass = 0; pass < 100; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in Engine.LiveScripts())
				{
					if (!mb.started && mb.awoken && mb.enabled && !mb.destroyed && mb.gameObject.IsLive)
					{
						any = true;
						mb.started = true;
						Engine.Call(mb, "Start", null);
					}
				}
				if (!any)
				{
					break;
				}
			}
			RunCallback("Update");
			Coroutine.ResumeAll();
			RunCallback("OnGUI");
			Engine.DestroyPending();
			if (Application.hasPending)
			{
				SwitchLevel();
			}
		}

		static void RunCallback(string name)
		{
			foreach (MonoBehaviour mb in Engine.LiveScripts())
			{
				if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.IsLive)
				{
					Engine.Call(mb, name, null);
				}
			}
		}

		static void SwitchLevel()
		{
			string name = Application.pendingName;
			int index = Application.pendingIndex;
			Application.hasPending = false;
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.IsAsset && !go.keepOnLoad)
				{
					Engine.DestroyNow(go);
				}
			}
			Application.level = index;
			Application.levelName = name;
			int registered = SceneIndex(name);
			if (registered >= 0 && scenes[registered].Value != null)
			{
				Engine.suspended++;
				try
				{
					scenes[registered].Value();
				}
				catch (Exception e)
				{
					Engine.LogException(e);
				}
				finally
				{
					Engine.suspended--;
				}
				Engine.ActivateAll();
			}
			Engine.Broadcast("OnLevelWasLoaded", index);
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Frame();
			}
		}

		/// <summary>Runs frames until the condition holds (checked before each frame); whether it came true.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return true;
				}
				Frame();
			}
			return condition();
		}

		public static void ApplicationPause(bool paused)
		{
			Engine.Broadcast("OnApplicationPause", paused);
		}

		public static void ApplicationQuit()
		{
			Engine.Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		/// <summary>OnMouseDown() on the object's scripts, as a tap over its collider.</summary>
		public static void MouseDown(GameObject target)
		{
			SendMouse(target, "OnMouseDown");
		}

		public static void MouseUp(GameObject target)
		{
			SendMouse(target, "OnMouseUp");
		}

		static void SendMouse(GameObject target, string name)
		{
			if (target)
			{
				Engine.SendMessage(target, name, null, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>Input.mousePosition and GetMouseButton(0); GetMouseButtonDown(0) is true on the next frame if the button went down.</summary>
		public static void SetMouse(Vector3 position, bool buttonHeld)
		{
			Input.mouse = position;
			Input.mouseHeld = buttonHeld;
		}

		public static void SetTouches(params Touch[] touches)
		{
			Input.touchList = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		/// <summary>Input.GetKeyUp(key) is true during the next frame only.</summary>
		public static void KeyUp(KeyCode key)
		{
			Input.keysUpNext.Add(key);
		}
	}
}
