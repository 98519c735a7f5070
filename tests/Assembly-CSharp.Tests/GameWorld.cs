using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// What each test starts from: a fresh engine world, an empty save folder, and the game server
/// stand-in on 127.0.0.1 that HTTPRequest is pointed at (after Data has set its own address).
/// Data is one instance per process, loaded from the first test's folder.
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
