using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The bonus-reel screen as the "slot_machine" scene holds it: SlotMachineController with
/// HTTPRequest on the main camera, the labels, buttons and reels its code looks up, and the
/// dialogs' prefabs.
/// </summary>
public class SlotMachineTests
{
	const string OneSureWin = "{\"response\":[{\"id\":\"3\",\"combo\":\"3,3,3\",\"gems\":\"15\",\"coins\":\"0\",\"lives\":\"1\",\"spins\":\"0\",\"chance\":\"101\"}]}";

	static GameObject camera;

	static void LoadSlotScreen(int spins, int gems, string combos)
	{
		ProfileData profile = Data.Instance.profileData;
		profile.spins = spins;
		profile.gems = gems;
		profile.lives = 3;
		profile.one_spin_price = 3;
		profile.isFacebookConnected = false;
		profile.SetupSlotMachineWinCombos(THHelper.HttpAnswerToArray(combos));

		GameObject won = EngineHost.CreatePrefab("Prefabs/slot_machine/youWonDialog");
		won.AddComponent<YouWonDialogController>();
		StatisticsTests.Serialize(won.AddComponent<SlotMachineStatisticController>(), "id", "slot_win");
		foreach (string name in new string[] { "icon1", "icon2", "icon3" })
		{
			GameWorld.Child(won, name).AddComponent<tk2dSprite>();
		}
		GameWorld.Child(won, "button_close").AddComponent<tk2dButton>();
		foreach (string name in new string[] { "winGems", "winLives", "winSpins" })
		{
			GameWorld.Child(GameWorld.Child(won, name), "win_text").AddComponent<tk2dTextMesh>();
		}
		GameObject table = EngineHost.CreatePrefab("Prefabs/slot_machine/winCombosDialog");
		table.AddComponent<WinCombosDialogController>();
		GameWorld.Child(table, "button_close").AddComponent<tk2dButton>();
		GameObject line = EngineHost.CreatePrefab("Prefabs/slot_machine/winCombosLine");
		line.AddComponent<SlotWinComboLineController>();
		foreach (string name in new string[] { "reel1", "reel2", "reel3" })
		{
			GameWorld.Child(line, name).AddComponent<tk2dSprite>();
		}
		GameWorld.Child(line, "win_sum").AddComponent<tk2dTextMesh>();
		EngineHost.CreatePrefab("Prefabs/interface_elements/AddGemsWindow").AddComponent<AddGemsWindowController>();

		EngineHost.RegisterScene("slot_machine", delegate
		{
			camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<HTTPRequest>();
			camera.AddComponent<SlotMachineController>();
			foreach (string name in new string[] { "freeSpinTable_value", "one_spin_cost_value", "one_spin_cost_free_value" })
			{
				new GameObject(name).AddComponent<tk2dTextMesh>();
			}
			GameWorld.Child(new GameObject("totalBonusTable"), "value").AddComponent<tk2dTextMesh>();
			foreach (string name in new string[] { "button_spin", "button_exit_to_map", "buttonPayTable" })
			{
				new GameObject(name).AddComponent<tk2dButton>();
			}
			GameObject spinsRoot = new GameObject("spins");
			GameObject rotation = GameWorld.Child(spinsRoot, "rotation");
			GameObject stop = GameWorld.Child(spinsRoot, "stop");
			for (int i = 1; i <= 3; i++)
			{
				GameWorld.Child(rotation, "spin" + i).AddComponent<tk2dSprite>();
				for (int j = 1; j <= 3; j++)
				{
					GameWorld.Child(stop, "spin" + i + j).AddComponent<tk2dSprite>();
				}
			}
			GameWorld.Child(new GameObject("interface"), "gnome").AddComponent<tk2dAnimatedSprite>();
		});
		EngineHost.LoadScene("slot_machine");
		EngineHost.Frame();
	}

	static tk2dButton Button(string name)
	{
		return GameObject.Find(name).GetComponent<tk2dButton>();
	}

	static string Reel(int reel, int row)
	{
		return GameObject.Find("spins/stop/spin" + reel + row).GetComponent<tk2dSprite>().spriteName;
	}

	static bool RotationShown(int reel)
	{
		return GameObject.Find("spins/rotation/spin" + reel).renderer.enabled;
	}

	[Fact]
	public void ScreenShowsTheSpinLabelsAndALosingBoard()
	{
		GameWorld.Fresh();
		LoadSlotScreen(2, 10, OneSureWin);

		Assert.Equal("2", GameObject.Find("freeSpinTable_value").GetComponent<tk2dTextMesh>().text);
		Assert.Null(GameObject.Find("one_spin_cost_value"));
		Assert.NotNull(GameObject.Find("one_spin_cost_free_value"));
		Assert.Equal("0", GameObject.Find("totalBonusTable/value").GetComponent<tk2dTextMesh>().text);
		for (int row = 1; row <= 3; row++)
		{
			Assert.StartsWith("icon0", Reel(1, row));
			Assert.False(Reel(1, row) == "icon03" && Reel(2, row) == "icon03" && Reel(3, row) == "icon03");
		}
	}

	[Fact]
	public void GemPaidSpinStopsTheReelsOneByOneAndPaysTheLocalWin()
	{
		GameWorld.Fresh();
		LoadSlotScreen(0, 10, OneSureWin);
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			Button("button_spin").Press();
			Assert.Equal(7, Data.Instance.profileData.gems);

			Assert.True(EngineHost.RunUntil(delegate { return !RotationShown(1); }, 100));
			Assert.True(RotationShown(2));
			Assert.True(EngineHost.RunUntil(delegate { return GameObject.Find("youWonDialog") != null; }, 100));
			EngineHost.Frame();
		}
		finally
		{
			Console.SetOut(console);
		}

		Assert.False(RotationShown(3));
		Assert.Equal("icon03 icon03 icon03", Reel(1, 2) + " " + Reel(2, 2) + " " + Reel(3, 2));
		Assert.Equal(22, Data.Instance.profileData.gems);
		Assert.Equal(4, Data.Instance.profileData.lives);
		Assert.Equal(0, Data.Instance.profileData.spins);
		Assert.Contains("profile/gems=22", PlayerPrefs.GetString("PlayerPrefsDict"));
		Assert.Equal("15", GameObject.Find("totalBonusTable/value").GetComponent<tk2dTextMesh>().text);
		Assert.Contains("Flurry logEvent: slot_win {freeSpins=1, gems=22, lives=4, curLevel=", log.ToString());
		Assert.Contains("gemsWon=15, livesWon=1, facebookId=-1}", log.ToString());

		GameObject dialog = GameObject.Find("youWonDialog");
		Assert.Equal("icon03", dialog.transform.FindChild("icon2").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("15", dialog.transform.FindChild("winGems/win_text").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("1", dialog.transform.FindChild("winLives/win_text").GetComponent<tk2dTextMesh>().text);
		Assert.False(dialog.transform.FindChild("winSpins/win_text").renderer.enabled);
		Assert.False(Button("button_spin").enabled);

		dialog.transform.FindChild("button_close").GetComponent<tk2dButton>().Press();
		EngineHost.Frame();
		Assert.Null(GameObject.Find("youWonDialog"));
		Assert.True(Button("button_spin").enabled);
	}

	[Fact]
	public void WonSpinsShowOnTheCounterWhenTheReelsStop()
	{
		GameWorld.Fresh();
		LoadSlotScreen(0, 10, OneSureWin.Replace("\"spins\":\"0\"", "\"spins\":\"2\""));

		Button("button_spin").Press();
		Assert.True(EngineHost.RunUntil(delegate { return GameObject.Find("youWonDialog") != null; }, 100));

		Assert.Equal("2", GameObject.Find("freeSpinTable_value").GetComponent<tk2dTextMesh>().text);
		Assert.Null(GameObject.Find("one_spin_cost_value"));
	}

	[Fact]
	public void TooFewGemsOpensTheGemWindowInsteadOfSpinning()
	{
		GameWorld.Fresh();
		LoadSlotScreen(0, 2, OneSureWin);

		Button("button_spin").Press();

		Assert.NotNull(GameObject.Find("AddGemsWindow(Clone)").GetComponent<AddGemsWindowController>().OnCloseWindow);
		Assert.False(Button("buttonPayTable").enabled);
		Assert.Equal(2, Data.Instance.profileData.gems);
		Assert.Equal(0, Data.Instance.profileData.spins);
	}

	[Fact]
	public void ConnectedSpinUsesAFreeSpinAndTakesTheServersResult()
	{
		GameWorld.Fresh();
		// The server's only combo always wins, so its answer is 3,3,3: 15 gems and a life.
		GameServer.Server server = GameWorld.ServerWith(Application.persistentDataPath, "win_combos", JsonNode.Parse(OneSureWin)["response"].DeepClone());
		try
		{
			// Rolled here, the first combo would always win.
			LoadSlotScreen(1, 10, OneSureWin.Replace("[", "[{\"id\":\"5\",\"combo\":\"5,5,5\",\"gems\":\"10\",\"coins\":\"0\",\"lives\":\"0\",\"spins\":\"0\",\"chance\":\"101\"},"));
			Data.Instance.profileData.isFacebookConnected = true;
			Data.Instance.profileData.FacebookId = "100";
			int lives = Data.Instance.profileData.lives;

			Button("button_spin").Press();
			Assert.True(EngineHost.RunUntil(delegate { return !RotationShown(3); }, 100));
			Assert.Equal(lives + 1, Data.Instance.profileData.lives);
		}
		finally
		{
			server.Stop();
			HTTPRequest.urlApi = GameWorld.ServerUrl;
			Data.Instance.profileData.isFacebookConnected = false;
			Data.Instance.profileData.FacebookId = "-1";
		}

		Assert.Equal("icon03", Reel(2, 2));
		Assert.Equal(25, Data.Instance.profileData.gems);
		Assert.Equal(0, Data.Instance.profileData.spins);
		Assert.NotNull(GameObject.Find("youWonDialog"));
	}

	[Fact]
	public void PayTableListsEveryComboAndGivesTheButtonsBackOnClose()
	{
		GameWorld.Fresh();
		LoadSlotScreen(1, 10, "{\"response\":[{\"id\":\"1\",\"combo\":\"1,1,1\",\"gems\":\"1500\",\"coins\":\"0\",\"lives\":\"0\",\"spins\":\"0\",\"chance\":\"2\"},"
			+ "{\"id\":\"2\",\"combo\":\"4,5,6\",\"gems\":\"10\",\"coins\":\"0\",\"lives\":\"0\",\"spins\":\"2\",\"chance\":\"3\"}]}");

		Button("buttonPayTable").Press();
		EngineHost.Frame();

		Transform dialog = GameObject.Find("winCombosDialog(Clone)").transform;
		Assert.Equal(3, dialog.childCount);
		Transform second = dialog.GetChild(2);
		Assert.Equal("icon06", second.FindChild("reel3").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal(190 - 101.2f, second.localPosition.y, 3);
		Assert.Equal("1.500", dialog.GetChild(1).FindChild("win_sum").GetComponent<tk2dTextMesh>().text);
		Assert.False(Button("button_exit_to_map").enabled);

		dialog.FindChild("button_close").GetComponent<tk2dButton>().Press();
		EngineHost.Frame();
		Assert.Null(GameObject.Find("winCombosDialog(Clone)"));
		Assert.True(Button("button_exit_to_map").enabled);
	}

	[Fact]
	public void ExitButtonLeavesForTheMap()
	{
		GameWorld.Fresh();
		LoadSlotScreen(1, 10, OneSureWin);

		Button("button_exit_to_map").Press();
		EngineHost.Frame();

		Assert.Equal("map", Application.loadedLevelName);
		Assert.True(camera == null);
	}
}
