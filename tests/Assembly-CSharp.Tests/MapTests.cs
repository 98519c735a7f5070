/*
 * Tests the map scene: how map.xml is turned into backs, fog and level icons, how blocks unlock by
 * stars, and how the camera scrolls, glides and zooms. MapScene registers the prefabs the map code
 * instantiates, writes PNG headers under the map image names, and sets the progress to level 1 won
 * with 3 stars and level 2 open. Register only declares the "map" scene. Load then loads it and
 * runs one frame, so each test starts with the scripts' Start already done. Later steps are driven
 * by EngineHost frames and by mouse or touch input.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The map scene as the engine builds it (only what the map's scripts look up), the prefabs they
/// load and the downloaded map images, loaded and run one frame. Progress: level 1 won with 3 stars,
/// level 2 open, 3-60 locked.
/// </summary>
static class MapScene
{
	public static void Load()
	{
		// False leaves out InitDialogsController, so no start-up dialogs run in these tests.
		Register(false);
		EngineHost.LoadScene("map");
		EngineHost.Frame();
	}

	/// <summary>The prefabs, images, progress and "map" scene, the start-up dialogs on its GuiCamera if asked; not loaded.</summary>
	public static void Register(bool startUpDialogs)
	{
		LevelsData levels = Data.Instance.levelsData;
		// A new LevelsData supplies the default level list, replacing whatever an earlier test
		// left in the shared instance.
		levels.levels = new LevelsData().levels;
		// Level 1 is open (index 0 is 1) with 3 stars at index 2, which the icon test reads back
		// as "star3".
		levels.levels[0] = new int[] { 1, 900, 3, 0, 0 };
		levels.levels[1][0] = 1;
		// -1 and the two false flags keep the map from jumping to a clicked or next level on load.
		levels.lastClickedLevel = -1;
		levels.lastMapPosYActive = false;
		levels.toNextLevelNow = false;
		Data.Instance.profileData.isFacebookConnected = false;
		string maps = Path.Combine(EngineHost.PersistentDataPath, "maps");
		Directory.CreateDirectory(maps);
		foreach (string image in new string[] { "map_back_01", "map_back_02", "map_fog" })
		{
			// Each map image is a 480 x 960 PNG header, so the images have a size but no pixel
			// data.
			File.WriteAllBytes(Path.Combine(maps, image), Png(480, 960));
		}

		// The level icon prefab the map instantiates once per level in map.xml, with the children
		// its LevelInfoController looks up.
		GameObject icon = EngineHost.CreatePrefab("Prefabs/LevelIcon");
		icon.AddComponent<tk2dSprite>();
		icon.AddComponent<tk2dButton>();
		icon.AddComponent<LevelInfoController>();
		GameWorld.Child(icon, "level_text").AddComponent<MySpriteFont>();
		GameWorld.Child(icon, "stars").AddComponent<tk2dSprite>();
		GameWorld.Child(icon, "icon_other");
		GameWorld.Child(icon, "icon_you");
		EngineHost.CreatePrefab("Prefabs/fonts/number").AddComponent<tk2dSprite>();

		GameObject info = Window("LevelInfoWindow", "button_close", "button_play");
		info.AddComponent<LevelInfoWindowController>();
		// An empty boost list, so BoostInitializer has no buttons to set up.
		info.AddComponent<BoostInitializer>().boosts = new tk2dButton[0];
		GameObject stars = GameWorld.Child(info, "stars");
		for (int i = 1; i <= 3; i++)
		{
			GameWorld.Child(stars, "star" + i).AddComponent<tk2dSprite>();
		}
		GameWorld.Child(info, "image_text").AddComponent<tk2dTextMesh>();
		Window("LevelLockedWindow", "button_ok").AddComponent<LevelLockedWindowController>();
		GameObject unlocked = Window("LevelsUnlockedWindow", "button_ok");
		unlocked.AddComponent<EventDispatcher>();
		unlocked.AddComponent<LevelsUnlockedWindowController>();
		// Windows whose own scripts other jobs cover: only what the map code touches.
		foreach (string name in new string[] { "SettingsWindow", "HelpWindow", "GetMoreLiveWindow", "FacebookConnectWindow", "AddGemsWindow" })
		{
			Window(name);
		}
		// The store window is registered with its tabs controller turned off.
		Window("storeWindow").AddComponent<StoreTabsController>().enabled = false;

		EngineHost.RegisterScene("map", delegate
		{
			GameObject map = new GameObject("map");
			map.AddComponent<MapSetupController>();
			GameWorld.Child(map, "levels");
			GameWorld.Child(map, "backs");
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.AddComponent<MapMoveController>();
			// Both would place the camera; the map scrolls by MapMoveController, these wait to be enabled.
			cam.AddComponent<CameraController>().enabled = false;
			cam.AddComponent<MoveToNextLevel>().enabled = false;
			GameObject gui = GameWorld.Child(cam, "GuiCamera");
			gui.AddComponent<MapInterfaceController>();
			gui.AddComponent<HTTPRequest>();
			if (startUpDialogs)
			{
				// Only the start-up chain test asks for these, to get the levels-unlocked notice
				// and the glide to the next level.
				gui.AddComponent<InitDialogsController>();
			}
			GameObject buttons = GameWorld.Child(gui, "interfaceButtons");
			GameObject up = GameWorld.Child(buttons, "up_group");
			GameObject down = GameWorld.Child(buttons, "down_group");
			foreach (string name in new string[] { "buttonConfig", "buttonHint", "buttonFacebook", "buttonMenu" })
			{
				GameWorld.Child(up, name).AddComponent<tk2dSprite>().gameObject.AddComponent<tk2dButton>();
			}
			foreach (string name in new string[] { "buttonMoney", "buttonTref", "buttonLives", "buttonGems", "buttonCoins" })
			{
				GameWorld.Child(down, name).AddComponent<tk2dButton>();
			}
			GameObject panel = GameWorld.Child(gui, "topPanel");
			panel.AddComponent<TopPanelController>();
			foreach (string part in new string[] { "gems", "lives" })
			{
				GameObject group = GameWorld.Child(panel, part);
				GameWorld.Child(group, part + "_text").AddComponent<tk2dTextMesh>();
				GameWorld.Child(group, "button_add").AddComponent<tk2dButton>();
			}
		});
	}

	/// <summary>A window prefab under Prefabs/interface_elements with its buttons.</summary>
	public static GameObject Window(string name, params string[] buttons)
	{
		// Each window becomes a prefab under Prefabs/interface_elements, with one tk2dButton child
		// per name given.
		GameObject window = EngineHost.CreatePrefab("Prefabs/interface_elements/" + name);
		foreach (string button in buttons)
		{
			GameWorld.Child(window, button).AddComponent<tk2dButton>();
		}
		return window;
	}

	public static void Press(string path)
	{
		// Finds the object by hierarchy path and presses its tk2dButton.
		GameObject.Find(path).GetComponent<tk2dButton>().Press();
	}

	public static T Find<T>() where T : Component
	{
		// Returns null when no object of the type exists, which the tests use to check that a
		// window is absent.
		return (T)Object.FindObjectOfType(typeof(T));
	}

	// The start of a PNG file: signature and header with the size.
	static byte[] Png(int width, int height)
	{
		byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 0, 0, 0, 0, 0, 8, 6, 0, 0, 0 };
		// The width goes big-endian into bytes 18-19 and the height into bytes 22-23: 480 becomes
		// 0x01, 0xE0 and 960 becomes 0x03, 0xC0.
		png[18] = (byte)(width >> 8);
		png[19] = (byte)width;
		png[22] = (byte)(height >> 8);
		png[23] = (byte)height;
		return png;
	}
}

public class MapTests
{
	[Fact]
	public void MapIsBuiltFromMapXml()
	{
		GameWorld.Fresh();
		MapScene.Load();

		Transform backs = GameObject.Find("map/backs").transform;
		Assert.Equal(new Vector3(0, 0, 0), backs.FindChild("back00").localPosition);
		// The second back is 960 higher and 0.001 nearer the camera than the first.
		Assert.Equal(new Vector3(0, 960, -0.001f), backs.FindChild("back01").localPosition);
		// Block 1 holds the open levels 1-2; only block 2 (levels 3-4, all locked) is fogged.
		Assert.Null(backs.FindChild("fog00"));
		Assert.Equal(960f, backs.FindChild("fog01").localPosition.y);
		Assert.Equal(-15.51f, backs.FindChild("fog01").localPosition.z, 4);
		Transform levels = GameObject.Find("map/levels").transform;
		// Four icons: levels 1-2 in the open block and levels 3-4 in the fogged one.
		Assert.Equal(4, levels.childCount);
		LevelInfoController third = GameObject.Find("map/levels/level003").GetComponent<LevelInfoController>();
		Assert.Equal(3, third.level_index);
		Assert.True(third.locked);
		Assert.Equal(new Vector3(-100, 700, -0.01f), third.transform.position);
		Assert.False(GameObject.Find("level002").GetComponent<LevelInfoController>().locked);
	}

	[Fact]
	public void MapWithMoreLevelsThanSavedAddsFullLevelEntries()
	{
		GameWorld.Fresh();
		string maps = Path.Combine(EngineHost.PersistentDataPath, "maps");
		Directory.CreateDirectory(maps);
		// The saved map lists level 61, one beyond the levels the profile holds.
		File.WriteAllText(Path.Combine(maps, "map.xml"), "<map_data fog_img=\"map_fog\"><backs move_region=\"0,0,0,960\"></backs><levels>"
			+ "<locked_block unlock_stars=\"0\" fog_x=\"0\" fog_y=\"0\" game_back=\"b\"><level index=\"1\" x=\"0\" y=\"0\"/><level index=\"61\" x=\"0\" y=\"90\"/></locked_block>"
			+ "</levels></map_data>");
		MapScene.Load();

		// Loading the map grows the level list to 61, and the new entry has the same five fields
		// as the others.
		Assert.Equal(61, Data.Instance.levelsData.levels.Count);
		Assert.Equal(5, Data.Instance.levelsData.levels[60].Length);
		Assert.Equal(2, GameObject.Find("map/levels").transform.childCount);
		// Puts back the default list in place of the grown one.
		Data.Instance.levelsData.levels = new LevelsData().levels;
	}

	[Fact]
	public void ANewBlockOpensWhenItsStarsAreReachedAndTheStartUpChainShowsItsNotice()
	{
		GameWorld.Fresh();
		LoadWithANewBlock(180);

		// Levels 1-60 won with 3 stars each reach the 180 of the block that adds 61-62.
		Assert.Equal(1, Data.Instance.levelsData.levels[60][0]);
		// Level 62 in the same block stays at 0: unlocking opens only the block's first level.
		Assert.Equal(0, Data.Instance.levelsData.levels[61][0]);
		// The new state is also saved to PlayerPrefs in the same string form THHelper builds.
		Assert.Equal(THHelper.GetLevelStatesInString(Data.Instance.levelsData.levels), PlayerPrefsDict.GetValue("levels", "levels_data"));
		Assert.Null(GameObject.Find("map/backs/fog01"));
		Assert.False(GameObject.Find("level061").GetComponent<LevelInfoController>().locked);
		Assert.True(EngineHost.RunUntil(delegate { return MapScene.Find<LevelsUnlockedWindowController>() != null; }, 30));
		EngineHost.Frame();
		// Closing the notice lets the start-up chain go on and enable the glide to the next level.
		MapScene.Press("LevelsUnlockedWindow(Clone)/button_ok");
		Assert.True(EngineHost.RunUntil(delegate { return Camera.main.GetComponent<MoveToNextLevel>().enabled; }, 30));
		EngineHost.RunFrames(150);
		// From level060 at y 0 toward level061 at y 900.
		Assert.InRange(Camera.main.transform.position.y, 800f, 900f);
		// The glide clears the first-now-unlocked mark back to -1.
		Assert.Equal(-1, Data.Instance.levelsData.firstNowUnlockedLevel);

		GameWorld.Fresh();
		// 181 stars are needed but the 60 levels give only 180, so the block stays locked and
		// fogged.
		LoadWithANewBlock(181);

		Assert.Equal(0, Data.Instance.levelsData.levels[60][0]);
		Assert.NotNull(GameObject.Find("map/backs/fog01"));
		// With nothing to announce, the chain goes straight on to the glide and no notice is
		// shown.
		Assert.True(EngineHost.RunUntil(delegate { return Camera.main.GetComponent<MoveToNextLevel>().enabled; }, 30));
		Assert.Null(MapScene.Find<LevelsUnlockedWindowController>());
		Data.Instance.levelsData.levels = new LevelsData().levels;
	}

	/// <summary>
	/// The map scene with its start-up dialogs, levels 1-60 won with 3 stars, and a saved map whose
	/// last block adds levels 61-62 behind unlockStars.
	/// </summary>
	static void LoadWithANewBlock(int unlockStars)
	{
		MapScene.Register(true);
		string xml = "<map_data fog_img=\"map_fog\"><backs move_region=\"0,0,0,960\"></backs><levels><locked_block unlock_stars=\"0\" fog_x=\"0\" fog_y=\"0\" game_back=\"b\">";
		for (int i = 0; i < 60; i++)
		{
			// 60 levels at 3 stars each give the 180 stars the test's threshold is set against.
			Data.Instance.levelsData.levels[i] = new int[] { 1, 900, 3, 0, 0 };
			xml += "<level index=\"" + (i + 1) + "\" x=\"0\" y=\"0\"/>";
		}
		xml += "</locked_block><locked_block unlock_stars=\"" + unlockStars + "\" fog_x=\"0\" fog_y=\"900\" game_back=\"b\">"
			+ "<level index=\"61\" x=\"0\" y=\"900\"/><level index=\"62\" x=\"0\" y=\"950\"/></locked_block></levels></map_data>";
		File.WriteAllText(Path.Combine(EngineHost.PersistentDataPath, "maps", "map.xml"), xml);
		Data.Instance.levelsData.lastMaxCompletedLevel = 59;
		Data.Instance.levelsData.firstNowUnlockedLevel = -1;
		Data.Instance.profileData.FacebookId = "-1";
		Data.Instance.profileData.facebookInviteCounter = 1;
		Data.Instance.saveNowToServer = false;
		Data.Instance.firstShowNews = true;
		EngineHost.LoadScene("map");
		EngineHost.Frame();
		Data.Instance.levelsData.lastMaxCompletedLevel = -1;
	}

	[Fact]
	public void MapOpensAtTheCurrentLevel()
	{
		GameWorld.Fresh();
		// Levels 1-3 won: the map opens at level003 (-100,700), x held to the move region's 0.
		Data.Instance.levelsData.lastMaxCompletedLevel = 2;
		MapScene.Load();
		Data.Instance.levelsData.lastMaxCompletedLevel = -1;

		Assert.Equal(new Vector2(0, 700), Camera.main.GetComponent<MapMoveController>().currentPosition);
	}

	[Fact]
	public void LevelIconsShowTheirStateAndATapOpensTheLevelWindow()
	{
		GameWorld.Fresh();
		MapScene.Load();

		Transform first = GameObject.Find("level001").transform;
		Assert.Equal("1", first.FindChild("level_text").GetChild(0).GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("star3", first.FindChild("stars").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("level_icon_completed", first.GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("level_icon_current", GameObject.Find("level002").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("level_icon_disabled", GameObject.Find("level003").GetComponent<tk2dSprite>().spriteName);
		// No profile picture without a connected account.
		Assert.Null(first.FindChild("icon_you"));

		MapScene.Press("level002");
		EngineHost.Frame();

		LevelInfoWindowController window = MapScene.Find<LevelInfoWindowController>();
		Assert.Equal(2, window.level_index);
		Assert.Equal("GuiCamera", window.transform.parent.name);
	}

	[Fact]
	public void DraggingScrollsTheMapWithinItsRegionAndGoToLevelGlides()
	{
		GameWorld.Fresh();
		MapScene.Load();
		MapMoveController move = Camera.main.GetComponent<MapMoveController>();

		// The pointer moves 100 pixels down on the second move, so the map shows 100 units higher;
		// the 10-pixel x change is held at 0 by the region.
		EngineHost.SetMouse(new Vector3(320, 600, 0), true);
		EngineHost.Frame();
		EngineHost.SetMouse(new Vector3(320, 590, 0), true);
		EngineHost.Frame();
		EngineHost.SetMouse(new Vector3(330, 490, 0), true);
		EngineHost.Frame();
		// The first move after the press is dropped; the second drags the map against the pointer.
		Assert.Equal(new Vector2(0, 100), move.currentPosition);
		Assert.Equal(100f, Camera.main.transform.position.y);

		// A drag far below the screen carries y past the region, which clamps it to 960 once the
		// fling runs out.
		EngineHost.SetMouse(new Vector3(330, -2000, 0), true);
		EngineHost.Frame();
		EngineHost.SetMouse(new Vector3(330, -2000, 0), false);
		EngineHost.RunFrames(5);
		// move_region "0,0,0,960": x fixed at 0, y up to 960.
		Assert.Equal(new Vector2(0, 960), move.currentPosition);

		// Lets any leftover movement settle before the glide starts.
		EngineHost.RunFrames(150);
		move.GoToLevel(0);
		EngineHost.RunFrames(5);
		// Five frames into the glide the position is between the two ends, so it moves gradually,
		// not in a jump.
		Assert.InRange(move.currentPosition.y, 1f, 959f);
		EngineHost.RunFrames(150);
		// Level 1 sits below the region, so the glide stops at its bottom edge.
		Assert.Equal(new Vector2(0, 0), move.currentPosition);

		// An icon far above the region, or none, still leaves the map to the finger.
		new GameObject("level010").transform.position = new Vector3(0, 3000, 0);
		// Level 10's icon at y 3000 is clamped to the top edge, 960.
		move.GoToLevel(9);
		EngineHost.RunFrames(150);
		Assert.Equal(new Vector2(0, 960), move.currentPosition);
		// After a glide, a drag still moves the map: pointer up by 2400 takes y down to the bottom
		// edge, 0.
		Drag(3000);
		Assert.Equal(new Vector2(0, 0), move.currentPosition);
		// Index 98 has no icon; the map stays draggable afterwards.
		move.GoToLevel(98);
		Drag(-2000);
		Assert.Equal(new Vector2(0, 960), move.currentPosition);
	}

	/// <summary>A mouse drag from y 600 to toY, let go and run out.</summary>
	static void Drag(float toY)
	{
		// The first move after the press is dropped, so the drag is measured from y 590.
		EngineHost.SetMouse(new Vector3(330, 600, 0), true);
		EngineHost.Frame();
		EngineHost.SetMouse(new Vector3(330, 590, 0), true);
		EngineHost.Frame();
		EngineHost.SetMouse(new Vector3(330, toY, 0), true);
		EngineHost.Frame();
		EngineHost.SetMouse(new Vector3(330, toY, 0), false);
		EngineHost.RunFrames(5);
	}

	[Fact]
	public void AfterAWinTheMapSlidesToTheNextLevelAndOpensIt()
	{
		GameWorld.Fresh();
		MapScene.Load();
		// The win state a level's end leaves: move on from the clicked level, index 1 (level 2).
		Data.Instance.levelsData.toNextLevelNow = true;
		Data.Instance.levelsData.lastClickedLevel = 1;

		// As the start-up dialogs do when they are over.
		Camera.main.GetComponent<MoveToNextLevel>().enabled = true;
		EngineHost.RunFrames(5);
		// The level window waits until the glide reaches the icon.
		Assert.Null(MapScene.Find<LevelInfoWindowController>());
		EngineHost.RunFrames(15);

		Assert.False(Data.Instance.levelsData.toNextLevelNow);
		// The flag is cleared and the window opens for level_index 2, the level after the clicked
		// index 1.
		Assert.Equal(2, MapScene.Find<LevelInfoWindowController>().level_index);
	}

	[Fact]
	public void CameraPansAndZoomsWithinItsBounds()
	{
		GameWorld.Fresh();
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		// The orthographic size sets how many world units one touch pixel pans.
		cam.AddComponent<Camera>().orthographicSize = 600;
		CameraController controller = cam.AddComponent<CameraController>();
		EngineHost.Frame();

		EngineHost.SetTouches(new Touch(0, new Vector2(320, 480), TouchPhase.Began));
		EngineHost.Frame();
		EngineHost.SetTouches(new Touch(0, new Vector2(300, 460), TouchPhase.Moved));
		EngineHost.RunFrames(60);
		// 20 pixels at 1.25 world units each, against the finger.
		Assert.Equal(25f, cam.transform.position.x, 1);
		Assert.Equal(25f, cam.transform.position.y, 1);
		// A second finger, then the one left, carry the pan on from where it is.
		EngineHost.SetTouches(new Touch(0, new Vector2(300, 460), TouchPhase.Stationary), new Touch(1, new Vector2(340, 460), TouchPhase.Began));
		EngineHost.Frame();
		EngineHost.SetTouches(new Touch(0, new Vector2(280, 440), TouchPhase.Moved), new Touch(1, new Vector2(320, 440), TouchPhase.Moved));
		EngineHost.RunFrames(60);
		Assert.Equal(50f, cam.transform.position.x, 1);
		EngineHost.SetTouches(new Touch(0, new Vector2(280, 440), TouchPhase.Stationary));
		EngineHost.Frame();
		EngineHost.SetTouches(new Touch(0, new Vector2(260, 420), TouchPhase.Moved));
		EngineHost.RunFrames(60);
		Assert.Equal(75f, cam.transform.position.x, 1);
		Assert.Equal(75f, cam.transform.position.y, 1);

		// A large move clamps the camera at -r on each axis.
		EngineHost.SetTouches(new Touch(0, new Vector2(-3000, -3000), TouchPhase.Moved));
		EngineHost.RunFrames(60);
		Assert.Equal(-controller.r.x, cam.transform.position.x, 1);
		Assert.Equal(-controller.r.y, cam.transform.position.y, 1);

		// Lifting every finger ends the pan before the pinch starts.
		EngineHost.SetTouches();
		EngineHost.Frame();
		EngineHost.SetTouches(new Touch(0, new Vector2(300, 480), TouchPhase.Began), new Touch(1, new Vector2(340, 480), TouchPhase.Began));
		EngineHost.Frame();
		// The fingers go from 40 to 440 pixels apart, far enough to reach the zoom limit in one
		// frame.
		EngineHost.SetTouches(new Touch(0, new Vector2(100, 480), TouchPhase.Moved), new Touch(1, new Vector2(540, 480), TouchPhase.Moved));
		EngineHost.Frame();
		// Spreading the fingers zooms in, no closer than MinSize_Zoom.
		Assert.Equal(controller.MinSize_Zoom, cam.GetComponent<Camera>().orthographicSize);
	}
}
