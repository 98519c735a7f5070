// The start: plays the engine's part for the game's first scene, "loading" (LoadingController,
// with BackGroundAudio kept across scenes), against the game server stand-in on 127.0.0.1, and
// runs frames until the game loads its next scene.
using System;
using System.IO;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		string save = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "save");
		Directory.CreateDirectory(save);
		EngineHost.PersistentDataPath = save;
		Screen.width = 640;
		Screen.height = 960;

		GameServer.Server server = new GameServer.Server();
		foreach (string id in ProfileData.price_items_names.Keys)
		{
			server.PriceIdPrefix = id.Substring(0, id.IndexOf("gem."));
		}
		Data data = Data.Instance;
		HTTPRequest.urlApi = server.Start();
		Data.RESOURCES_URL = HTTPRequest.urlApi.Replace("/api.php", "");

		EngineHost.RegisterScene("loading", BuildLoading);
		EngineHost.LoadScene("loading");
		bool reached = EngineHost.RunUntil(delegate { return Application.loadedLevelName != "loading"; }, 3000);
		EngineHost.ApplicationQuit();
		server.Stop();
		if (!reached)
		{
			Console.WriteLine("No scene reached after 3000 frames.");
			return 1;
		}

		Console.WriteLine("Scene: " + Application.loadedLevelName + " (level " + (data.levelsData.currentLevel + 1) + ")");
		Console.WriteLine("Daily bonuses: " + data.dailyBonusesList.Count);
		Console.WriteLine("Slot win combos: " + data.profileData.winCombos.Count);
		Console.WriteLine("Wallet: " + data.profileData.gems + " gems, " + data.profileData.coins + " coins, " + data.profileData.spins + " spins");
		Console.WriteLine("Lives: " + data.profileData.lives);
		return 0;
	}

	/// <summary>
	/// The loading scene's objects that the code looks up.
	/// </summary>
	static void BuildLoading()
	{
		GameObject loading = new GameObject("Loading");
		loading.AddComponent<HTTPRequest>();
		GameObject progress = Child(loading, "Progress");
		Child(progress, "Back").AddComponent<tk2dSprite>();
		GameObject line = Child(progress, "Line");
		line.AddComponent<tk2dClippedSprite>();
		line.AddComponent<FakeLoading>();
		loading.AddComponent<LoadingController>();
		new GameObject("BackGroundAudio").AddComponent<BackGroundAudio>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}
