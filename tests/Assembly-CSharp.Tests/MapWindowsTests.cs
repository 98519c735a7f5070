/*
 * Drives the map scene through button presses and checks which windows appear under the GUI
 * camera, which scenes load, and how the level icons are blocked while a window is open. Every
 * test starts from GameWorld.Fresh and MapScene.Load, then sets profile or level data on
 * Data.Instance before pressing. EngineHost.Frame advances the engine wherever a change only shows
 * on a later frame, such as a scene load or a window going away.
 */
using UnityEngine;
using Xunit;

public class MapWindowsTests
{
	[Fact]
	public void MapButtonsToggleTheirWindowsOrLoadTheSlotMachine()
	{
		GameWorld.Fresh();
		MapScene.Load();
		Transform gui = GameObject.Find("GuiCamera").transform;
		// Each row pairs a map button with the child name its window gets under the GUI camera;
		// the same button is pressed twice, first to open the window and then to close it.
		string[,] opens = { { "buttonConfig", "SettingsWindow" }, { "buttonHint", "HelpWindow" }, { "buttonLives", "GetMoreLiveWindow" }, { "buttonGems", "storeWindow" } };

		for (int i = 0; i < opens.GetLength(0); i++)
		{
			MapScene.Press(opens[i, 0]);
			Assert.NotNull(gui.FindChild(opens[i, 1]));
			// The level icon is disabled by hand so that the later assertion proves closing the
			// window re-enables it, not that it was never disabled.
			GameObject.Find("level001").GetComponent<tk2dButton>().enabled = false;
			MapScene.Press(opens[i, 0]);
			// The absence of the window is checked one frame after the second press, once the
			// close has taken effect.
			EngineHost.Frame();
			Assert.Null(gui.FindChild(opens[i, 1]));
			// Closing gives the level icons and the camera back.
			Assert.True(GameObject.Find("level001").GetComponent<tk2dButton>().enabled);
		}
		Assert.True(Camera.main.GetComponent<CameraController>().enabled);
		MapScene.Press("buttonMoney");
		// The money button opens storeWindow with its DefaultTab set to Store.
		Assert.Equal("Store", gui.FindChild("storeWindow").GetComponent<StoreTabsController>().DefaultTab);
		MapScene.Press("buttonFacebook");
		Assert.NotNull(GameObject.Find("FacebookConnectWindow(Clone)"));

		// Unlike the other buttons, Tref loads the slot_machine scene; the loaded name is read a
		// frame later.
		MapScene.Press("buttonTref");
		EngineHost.Frame();
		Assert.Equal("slot_machine", Application.loadedLevelName);
	}

	[Fact]
	public void LevelWindowShowsStarsAndGoalAndPlaySpendsALifeToLoadTheLevel()
	{
		GameWorld.Fresh();
		MapScene.Load();
		// Index 2 is the third level, the one ShowLevelInfo(3) displays; its third entry is 2,
		// which matches star2 filled and star3 empty.
		Data.Instance.levelsData.levels[2] = new int[] { 1, 2000, 2, 0, 0 };
		Data.Instance.profileData.lives = 3;

		GameObject.Find("GuiCamera").GetComponent<MapInterfaceController>().ShowLevelInfo(3);
		EngineHost.Frame();
		Transform window = MapScene.Find<LevelInfoWindowController>().transform;
		Assert.Equal("star_filled", window.FindChild("stars/star2").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("star_empty", window.FindChild("stars/star3").GetComponent<tk2dSprite>().spriteName);
		// levels/level_003: target_type 2 (percent), target_params 30.
		Assert.Equal("Clear 30% of blocks to\ncomplete this level!", window.FindChild("image_text").GetComponent<tk2dTextMesh>().text);
		// While the level window is open, the map's level icons are disabled.
		Assert.False(GameObject.Find("level001").GetComponent<tk2dButton>().enabled);

		window.FindChild("button_play").GetComponent<tk2dButton>().Press();
		// The lives text drops from 3 to 2 at the press, before the scene loads; after the frame
		// the spent life is also saved under profile/lives, and currentLevel is 2, the zero-based
		// index of level 3.
		Assert.Equal("2", GameObject.Find("topPanel/lives/lives_text").GetComponent<tk2dTextMesh>().text);
		EngineHost.Frame();

		Assert.Equal("level_new", Application.loadedLevelName);
		Assert.Equal(2, Data.Instance.levelsData.currentLevel);
		Assert.Equal("2", PlayerPrefsDict.GetValue("profile", "lives"));
	}

	[Fact]
	public void PlayWithoutLivesOpensTheLivesWindow()
	{
		GameWorld.Fresh();
		MapScene.Load();
		Data.Instance.profileData.lives = 0;

		// With zero lives the play button does not load the level: the info window closes, the
		// lives window opens under the GUI camera, the map stays loaded and the level icons work
		// again.
		MapScene.Press("level002");
		EngineHost.Frame();
		MapScene.Find<LevelInfoWindowController>().transform.FindChild("button_play").GetComponent<tk2dButton>().Press();
		EngineHost.Frame();

		Assert.Null(MapScene.Find<LevelInfoWindowController>());
		Assert.NotNull(GameObject.Find("GuiCamera/GetMoreLiveWindow"));
		Assert.Equal("map", Application.loadedLevelName);
		Assert.True(GameObject.Find("level001").GetComponent<tk2dButton>().enabled);
	}

	[Fact]
	public void LockedLevelOpensTheLockedWindow()
	{
		GameWorld.Fresh();
		MapScene.Load();

		// On a fresh world level004 opens the locked window instead of the info window, and the
		// map buttons stay disabled until button_ok closes it.
		MapScene.Press("level004");
		EngineHost.Frame();
		LevelLockedWindowController locked = MapScene.Find<LevelLockedWindowController>();
		Assert.Null(MapScene.Find<LevelInfoWindowController>());
		Assert.False(GameObject.Find("buttonConfig").GetComponent<tk2dButton>().enabled);
		locked.transform.FindChild("button_ok").GetComponent<tk2dButton>().Press();
		EngineHost.Frame();
		Assert.Null(MapScene.Find<LevelLockedWindowController>());
		Assert.True(GameObject.Find("buttonConfig").GetComponent<tk2dButton>().enabled);
	}

	[Fact]
	public void TopPanelShowsCountsWithSeparatorsAndItsButtonsOpenWindows()
	{
		GameWorld.Fresh();
		// Profile values are set before MapScene.Load so the top panel shows them at start;
		// 1234567 is shown with separators as 1,234,567.
		Data.Instance.profileData.gems = 1234567;
		Data.Instance.profileData.lives = 5;
		MapScene.Load();
		TopPanelController panel = MapScene.Find<TopPanelController>();

		Assert.Equal("1,234,567", GameObject.Find("topPanel/gems/gems_text").GetComponent<tk2dTextMesh>().text);
		Assert.Equal("5", GameObject.Find("topPanel/lives/lives_text").GetComponent<tk2dTextMesh>().text);
		Assert.True(GameObject.Find("buttonFacebook").renderer.enabled);
		MapScene.Press("gems/button_add");
		Assert.NotNull(GameObject.Find("AddGemsWindow(Clone)"));
		MapScene.Press("lives/button_add");
		Assert.NotNull(GameObject.Find("GetMoreLiveWindow(Clone)"));

		// Enable(false) disables both add buttons of the panel.
		panel.Enable(false);
		Assert.False(GameObject.Find("gems/button_add").GetComponent<tk2dButton>().enabled);
		Assert.False(GameObject.Find("lives/button_add").GetComponent<tk2dButton>().enabled);
	}
}
