using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>
/// What each test starts from: a fresh engine world, an empty save folder, and the game server
/// stand-in on 127.0.0.1 that HTTPRequest and the downloads are pointed at (after Data has set
/// its own address). Data is one instance per process, loaded from the first test's folder.
/// </summary>
static class GameWorld
{
	static GameServer.Server server;
	static string url;

	public static void Fresh()
	{
		EngineHost.Reset();
		// The game's static event hub would still call the last world's objects (Reset sends no OnDestroy).
		EventManager.Clear();
		EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(EngineHost.PersistentDataPath);
		Data data = Data.Instance;
		HTTPRequest.urlApi = ServerUrl;
		Data.RESOURCES_URL = ServerUrl.Replace("/api.php", "");
	}

	/// <summary>
	/// The server stand-in from a copy of its data file in folder (which it also serves files from)
	/// with one list replaced, the API and downloads pointed at it.
	/// </summary>
	public static GameServer.Server ServerWith(string folder, string list, JsonNode rows)
	{
		JsonObject json = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server-data.json"))).AsObject();
		json[list] = rows;
		string file = Path.Combine(folder, "server-data.json");
		File.WriteAllText(file, json.ToJsonString());
		GameServer.Server server = new GameServer.Server(file);
		HTTPRequest.urlApi = server.Start();
		Data.RESOURCES_URL = HTTPRequest.urlApi.Replace("/api.php", "");
		return server;
	}

	public static string ServerUrl
	{
		get
		{
			if (server == null)
			{
				server = new GameServer.Server();
				foreach (string id in ProfileData.price_items_names.Keys)
				{
					server.PriceIdPrefix = id.Substring(0, id.IndexOf("gem."));
				}
				url = server.Start();
			}
			return url;
		}
	}

	/// <summary>A child object under parent, as a scene or prefab holds it.</summary>
	public static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}
}
