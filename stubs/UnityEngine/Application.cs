// Stand-in for the Unity engine (UnityEngine): Application, levels switched at frame end, paths and platform.
namespace UnityEngine
{
	public static class Application
	{
		internal static int level = -1;
		internal static string levelName = "";
		internal static bool hasPending;
		internal static string pendingName;
		internal static int pendingIndex;

		public static int targetFrameRate = -1;

		public static string persistentDataPath
		{
			get { return EngineHost.PersistentDataPath; }
		}

		/// <summary>The stand-in plays as the Android player.</summary>
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static bool isLoadingLevel
		{
			get { return hasPending; }
		}

		public static int loadedLevel
		{
			get { return level; }
		}

		public static string loadedLevelName
		{
			get { return levelName; }
		}

		public static void LoadLevel(string name)
		{
			hasPending = true;
			pendingName = name;
			pendingIndex = EngineHost.SceneIndex(name);
		}

		public static void LoadLevel(int index)
		{
			hasPending = true;
			pendingIndex = index;
			pendingName = EngineHost.SceneName(index);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Object.DontDestroyOnLoad(target);
		}

		/// <summary>Recorded in EngineHost.OpenedUrls; nothing is opened.</summary>
		public static void OpenURL(string url)
		{
			EngineHost.OpenedUrls.Add(url);
		}

		/// <summary>Recorded in EngineHost.QuitRequested; the process goes on.</summary>
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}
	}
}
