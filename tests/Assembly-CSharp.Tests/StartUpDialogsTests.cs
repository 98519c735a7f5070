using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class StartUpDialogsTests
{
	[Fact]
	public void StartUpChainPassesEveryWindowToItsEnd()
	{
		GameWorld.Fresh();
		GameServer.Server server = UpdateServer("0");
		Action<object> listener = null;
		try
		{
			Data data = Data.Instance;
			data.SetupDailyBonuses(THHelper.HttpAnswerToArray(Ask("getProgressiveDailyBonus", null)));
			Dictionary<string, string> profile = new Dictionary<string, string>();
			profile.Add("spins", "2");
			// Player 42 was stored three days ago and has taken the bonus of days 1 and 2 since: today's is day 3, a spin.
			server.DayOffset = -3;
			Ask("setProfile", profile);
			for (server.DayOffset = -2; server.DayOffset < 0; server.DayOffset++)
			{
				Ask("getProfile", new Dictionary<string, string>());
			}
			data.profileData.FacebookId = "42";
			data.profileData.spins = 2;
			data.profileData.isFacebookConnected = false;
			data.profileData.facebookInviteCounter = 0;
			data.profileData.shopOffersData.Clear();
			data.levelsData.lastMaxCompletedLevel = 5;
			data.levelsData.firstNowUnlockedLevel = -1;
			data.levelsData.toNextLevelNow = false;
			data.saveNowToServer = false;
			data.firstShowNews = false;
			data.lastDayLoadedShop = -1;
			data.FirstRun = true;
			object saleUpdated = null;
			listener = delegate(object now) { saleUpdated = now; };
			EventManager.ListenEvent("UpdateSaleData", listener);
			WindowPrefabs();
			GameObject fbWindow = EngineHost.CreatePrefab("Prefabs/interface_elements/FacebookConnectWindow");
			fbWindow.AddComponent<EventDispatcher>();
			GameObject gui = MapScene();
			InitBoostTypes boosts = gui.AddComponent<InitBoostTypes>();
			boosts.boostTypes = new InitBoostTypes.BoostNameAndType[] { new InitBoostTypes.BoostNameAndType() };
			boosts.boostTypes[0].type = BoostType.Magic_Hammer;
			boosts.boostTypes[0].name = "Magic Hammer";
			gui.AddComponent<InitDialogsController>();

			DailyBonusWindowController daily = Opened<DailyBonusWindowController>();
			Assert.Equal(3, data.profileData.spins);
			Assert.Equal(-106f, daily.transform.Find("cursor").localPosition.y);
			List<DailyBonusDayLineController> days = new List<DailyBonusDayLineController>(daily.GetComponentsInChildren<DailyBonusDayLineController>());
			Assert.Equal(7, days.Count);
			DailyBonusDayLineController day3 = days.Find(delegate(DailyBonusDayLineController d) { return d.dbd.day == 3; });
			Assert.Equal(-106f, day3.transform.localPosition.y);
			Assert.Equal("stuff_slot", day3.transform.Find("item").GetComponent<tk2dSprite>().spriteName);
			Assert.Equal("day3", day3.transform.Find("day").GetComponent<tk2dSprite>().spriteName);
			daily.transform.Find("buttons/collect_button").GetComponent<tk2dButton>().Press();

			Opened<NeedUpdateWindowController>().transform.Find("button_close").GetComponent<tk2dButton>().Press();

			NewsWindowController news = Opened<NewsWindowController>();
			NewsLineController[] lines = news.GetComponentsInChildren<NewsLineController>();
			Assert.Equal(2, lines.Length);
			Assert.Equal("Come back every day for a bigger bonus.", lines[1].transform.Find("text").GetComponent<tk2dTextMesh>().text);
			Assert.Equal(-200f, lines[1].transform.localPosition.y);
			news.transform.Find("button_close").GetComponent<tk2dButton>().Press();

			Assert.True(EngineHost.RunUntil(delegate { return GameObject.Find("FacebookConnectWindow(Clone)") != null; }, 30));
			GameObject.Find("FacebookConnectWindow(Clone)").GetComponent<EventDispatcher>().SendEvent("FacebookConnectOk", gui);
			Assert.True(EngineHost.RunUntil(delegate { return saleUpdated != null; }, 30));

			Assert.Equal(true, saleUpdated);
			Assert.NotEmpty(data.profileData.shopOffersData);
			Assert.True(Camera.main.GetComponent<MoveToNextLevel>().enabled);
			Dictionary<string, object> hammer = data.profileData.shopData.Find(delegate(Dictionary<string, object> r) { return r["name"].ToString() == "Magic Hammer"; });
			Assert.Equal(BoostType.Magic_Hammer, hammer["boost_type"]);
			Assert.Equal("15", hammer["price_map"]);
			Assert.False(data.FirstRun);
			Assert.True(GameObject.Find("interfaceButtons/button").GetComponent<tk2dButton>().enabled);
		}
		finally
		{
			EventManager.UnlistenEvent("UpdateSaleData", listener);
			Data.Instance.profileData.FacebookId = "-1";
			server.Stop();
		}
	}

	[Fact]
	public void CriticalUpdateWindowOpensTheLinkAndQuits()
	{
		GameWorld.Fresh();
		GameServer.Server server = UpdateServer("1");
		try
		{
			Data.Instance.profileData.FacebookId = "-1";
			Data.Instance.saveNowToServer = false;
			Data.Instance.levelsData.firstNowUnlockedLevel = -1;
			WindowPrefabs();
			MapScene().AddComponent<InitDialogsController>();

			NeedUpdateWindowController window = Opened<NeedUpdateWindowController>();
			Assert.False(window.transform.Find("button_close").gameObject.activeSelf);
			window.transform.Find("button_ok").GetComponent<tk2dButton>().Press();

			Assert.Equal(new string[] { "http://127.0.0.1/update" }, EngineHost.OpenedUrls.ToArray());
			Assert.True(EngineHost.QuitRequested);
		}
		finally
		{
			server.Stop();
		}
	}

	[Fact]
	public void UpdatesOrNewsAnsweredWithAnErrorHandTheChainOnOnce()
	{
		GameWorld.Fresh();
		GameServer.Server server = UpdateServer("0");
		server.Errors["getGameClientUpdates"] = "API-0001";
		server.Errors["getNews"] = "DB-0001";
		try
		{
			Data data = Data.Instance;
			data.profileData.FacebookId = "-1";
			data.profileData.isFacebookConnected = false;
			data.profileData.facebookInviteCounter = 0;
			data.levelsData.lastMaxCompletedLevel = 5;
			data.levelsData.firstNowUnlockedLevel = -1;
			data.saveNowToServer = false;
			data.firstShowNews = false;
			EngineHost.CreatePrefab("Prefabs/interface_elements/FacebookConnectWindow").AddComponent<EventDispatcher>();
			GameObject gui = MapScene();
			gui.AddComponent<InitDialogsController>();
			tk2dButton button = GameObject.Find("interfaceButtons/button").GetComponent<tk2dButton>();

			// Past both errors to the Facebook window, where the chain waits with the buttons off.
			Assert.True(EngineHost.RunUntil(delegate { return GameObject.Find("FacebookConnectWindow(Clone)") != null; }, 30));
			Assert.False(EngineHost.RunUntil(delegate { return button.enabled; }, 30));
			GameObject.Find("FacebookConnectWindow(Clone)").GetComponent<EventDispatcher>().SendEvent("FacebookConnectOk", gui);
			Assert.True(EngineHost.RunUntil(delegate { return button.enabled; }, 30));
		}
		finally
		{
			server.Stop();
		}
	}

	/// <summary>The server stand-in with one client update (critical "1" or not), the API pointed at it.</summary>
	static GameServer.Server UpdateServer(string critical)
	{
		JsonObject update = new JsonObject();
		update["url_update"] = "http://127.0.0.1/update";
		update["client_version"] = "999999";
		update["critical"] = critical;
		return GameWorld.ServerWith(EngineHost.PersistentDataPath, "client_updates", new JsonArray(update));
	}

	static string Ask(string method, Dictionary<string, string> fields)
	{
		string answer = null;
		if (fields != null)
		{
			fields.Add("uid", "42");
		}
		new GameObject("ask").AddComponent<HTTPRequest>().Request(method, fields, delegate(string text) { answer = text; });
		EngineHost.RunUntil(delegate { return answer != null; }, 10);
		return answer;
	}

	/// <summary>Main camera, its GuiCamera child (+HTTPRequest), interfaceButtons and topPanel, as on the map.</summary>
	static GameObject MapScene()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<MoveToNextLevel>();
		GameObject gui = GameWorld.Child(cam, "GuiCamera");
		gui.AddComponent<Camera>();
		gui.AddComponent<HTTPRequest>();
		GameWorld.Child(new GameObject("interfaceButtons"), "button").AddComponent<tk2dButton>();
		GameObject top = new GameObject("topPanel");
		GameWorld.Child(GameWorld.Child(top, "gems"), "gems_text").AddComponent<tk2dTextMesh>();
		top.AddComponent<TopPanelController>();
		return gui;
	}

	/// <summary>The bonus, news and need-update window prefabs with the children their code looks up.</summary>
	static void WindowPrefabs()
	{
		GameObject daily = EngineHost.CreatePrefab("Prefabs/interface_elements/DailyBonusWindow");
		daily.AddComponent<EventDispatcher>();
		daily.AddComponent<DailyBonusWindowController>();
		GameObject buttons = GameWorld.Child(daily, "buttons");
		GameWorld.Child(buttons, "close_button").AddComponent<tk2dButton>();
		GameWorld.Child(buttons, "collect_button").AddComponent<tk2dButton>();
		GameWorld.Child(daily, "cursor");
		GameObject day = EngineHost.CreatePrefab("Prefabs/interface_elements/DailyBonusDayLine");
		day.AddComponent<DailyBonusDayLineController>();
		GameWorld.Child(day, "item").AddComponent<tk2dSprite>();
		GameWorld.Child(day, "day").AddComponent<tk2dSprite>();
		GameObject news = EngineHost.CreatePrefab("Prefabs/interface_elements/NewsWindow");
		news.AddComponent<EventDispatcher>();
		news.AddComponent<NewsWindowController>();
		GameWorld.Child(news, "button_close").AddComponent<tk2dButton>();
		GameWorld.Child(news, "news");
		GameObject line = EngineHost.CreatePrefab("Prefabs/interface_elements/NewsLine");
		line.AddComponent<NewsLineController>();
		GameWorld.Child(line, "title").AddComponent<tk2dTextMesh>();
		GameWorld.Child(line, "text").AddComponent<tk2dTextMesh>();
		GameObject update = EngineHost.CreatePrefab("Prefabs/interface_elements/NeedUpdateWindow");
		update.AddComponent<EventDispatcher>();
		update.AddComponent<NeedUpdateWindowController>();
		GameWorld.Child(update, "button_ok").AddComponent<tk2dButton>();
		GameWorld.Child(update, "button_close").AddComponent<tk2dButton>();
	}

	/// <summary>The window once it is open and started (its buttons hooked up).</summary>
	static T Opened<T>() where T : MonoBehaviour
	{
		Assert.True(EngineHost.RunUntil(delegate { return UnityEngine.Object.FindObjectOfType(typeof(T)) != null; }, 30));
		EngineHost.RunFrames(2);
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}
}
