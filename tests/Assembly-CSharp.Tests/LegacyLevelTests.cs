/*
 * Plays levels of the legacy board game end to end: taps, falls and refills, scrolling, tile
 * features, boost buttons, limits, pause, and the win and lose results. Scene is registered as the
 * builder for level_legacy and makes the GameplayController with its tile prefabs, the HUD with
 * its boost buttons, and the window prefabs. Play writes any downloaded level file, marks the
 * level open, loads the scene and settles. Tap presses a box's button and settles, and Board
 * writes level XML from rows of letters so tests can shape a board. After each Play the static
 * game and hud fields point at the new scene's controllers.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The legacy level player: GameplayController on "GameField" with its tile prefabs, the HUD on
/// "Interface", and the windows it opens, built as the scene and prefabs hold what the code looks up.
/// </summary>
public class LegacyLevelTests
{
	/// <summary>
	/// These are replaced each time Play loads the scene, so tests read the newest board and HUD.
	/// </summary>
	static GameplayController game;
	static GameInterfaceController hud;

	static T Part<T>(GameObject parent, string name) where T : Component
	{
		// A null parent makes a root object, which the root-level GameObject.Find paths need.
		return (parent == null ? new GameObject(name) : GameWorld.Child(parent, name)).AddComponent<T>();
	}

	static Transform Tile(string name, BoxController.BoxType type, params string[] sprites)
	{
		GameObject root = EngineHost.CreatePrefab("Prefabs/legacy/" + name);
		BoxController box = root.AddComponent<BoxController>();
		box.type = type;
		box.color = BoxController.BoxColor.None;
		// Adds one tk2dSprite child per name, such as box_picture or box_picture_lock, for the
		// controller to find.
		foreach (string sprite in sprites)
		{
			Part<tk2dSprite>(root, sprite);
		}
		return root.transform;
	}

	static GameObject Window(string name, params string[] buttons)
	{
		GameObject root = EngineHost.CreatePrefab("Prefabs/interface_elements/" + name);
		root.AddComponent<EventDispatcher>();
		foreach (string button in buttons)
		{
			GameObject parent = root;
			string[] path = button.Split('/');
			// Every segment but the last is a holder found or made under parent, so
			// buttons/resume_button and buttons/restart_button share one buttons child.
			for (int i = 0; i < path.Length - 1; i++)
			{
				parent = parent.transform.Find(path[i]) != null ? parent.transform.Find(path[i]).gameObject : GameWorld.Child(parent, path[i]);
			}
			// The last segment becomes the button, with a sprite beside it.
			Part<tk2dButton>(parent, path[path.Length - 1]).gameObject.AddComponent<tk2dSprite>();
		}
		return root;
	}

	static void Scene()
	{
		GameObject field = new GameObject("GameField");
		// The field itself carries a Border BoxController besides the GameplayController.
		BoxController border = field.AddComponent<BoxController>();
		border.type = BoxController.BoxType.Border;
		border.color = BoxController.BoxColor.None;
		game = field.AddComponent<GameplayController>();
		game.boxPrefab = Tile("box", BoxController.BoxType.ColorBox, "box_picture", "box_button", "box_picture_glass", "box_picture_grass", "box_picture_lock",
			"box_picture_rune", "box_picture_wodeplank", "box_picture_artefact", "icon_boosters");
		Part<tk2dTextMesh>(game.boxPrefab.gameObject, "text_boosters");
		game.boxPrefab.Find("box_button").gameObject.AddComponent<tk2dButton>();
		game.fixElPrefab = Tile("fix", BoxController.BoxType.FixElement, "box_picture", "box_picture_lock");
		game.gnomePrefab = Tile("gnome", BoxController.BoxType.Gnome, "box_picture_trapped");
		GameObject gnomePicture = Part<tk2dAnimatedSprite>(game.gnomePrefab.gameObject, "box_picture").gameObject;
		gnomePicture.AddComponent<GnomeAnimatedController>();
		gnomePicture.AddComponent<Animation>().clip = new AnimationClip();

		GameObject ui = new GameObject("Interface");
		hud = ui.AddComponent<GameInterfaceController>();
		ui.AddComponent<EventDispatcher>();
		Part<tk2dTextMesh>(ui, "text_target");
		Part<tk2dTextMesh>(ui, "text_score");
		for (int i = 1; i <= 3; i++)
		{
			Part<tk2dSprite>(ui, "score_stage" + i);
		}
		GameObject steps = GameWorld.Child(GameWorld.Child(ui, "interface_top"), "time_or_steps");
		Part<tk2dTextMesh>(steps, "title");
		Part<tk2dTextMesh>(steps, "value");
		Part<tk2dButton>(ui, "pauseBtn");
		GameObject down = GameWorld.Child(ui, "interface_down");
		foreach (string boost in new string[] { "btn_tnt", "btn_drill", "btn_rocket_drill", "btn_color", "btn_hammer", "btn_color_replace", "btn_visible", "btn_group", "btn_rocket_drill_bonus" })
		{
			Part<tk2dButton>(down, boost);
		}
		// These are root objects the controllers look up by name, plus the tagged main camera.
		Part<tk2dTextMesh>(null, "text_leve");
		Part<HelperMissionCollectGnome>(null, "GnomeCollect");
		Part<Camera>(null, "Main Camera").gameObject.tag = "MainCamera";

		// These are prefabs the game instantiates at run time: the PreGame banner and the message,
		// out-of-time, pause, exit and level-complete windows.
		GameObject preGame = EngineHost.CreatePrefab("Prefabs/PreGame");
		preGame.AddComponent<tk2dSprite>();
		preGame.AddComponent<EventDispatcher>();
		preGame.AddComponent<PreGameController>();
		Window("MessageWindow", "okButton", "closeButton").AddComponent<MessageWindowController>();
		Window("OutOfTimeWindow", "close_button", "buy_more_time").AddComponent<OutOfTimeStepsWindowController>();
		Window("GamePauseWindow", "buttons/resume_button", "buttons/restart_button").AddComponent<GamePauseController>();
		Window("GameExitWindow", "buttons/close_button", "buttons/exit_button").AddComponent<GameExitController>();
		GameObject complete = Window("LevelCompleteWindow", "button_close", "button_next", "button_replay");
		complete.AddComponent<LevCompleteWindowController>();
		complete.transform.Find("button_replay").gameObject.AddComponent<BoxCollider>();
		foreach (string part in new string[] { "title_win", "score", "image", "high_score", "image_rewards" })
		{
			Part<tk2dSprite>(complete, part);
		}
	}

	/// <summary>Loads level (1-based) in the legacy scene and runs until the opening scroll has ended.</summary>
	static void Play(int level)
	{
		Play(level, null);
	}

	/// <summary>As Play(level), with download as the level file a download left (read before the bundled one).</summary>
	static void Play(int level, string download)
	{
		GameWorld.Fresh();
		// A fixed seed makes the generated colours repeat from run to run, so the colour asserts
		// hold.
		UnityEngine.Random.seed = 5;
		if (download != null)
		{
			string dir = Path.Combine(Application.persistentDataPath, "levels");
			Directory.CreateDirectory(dir);
			// The name has three digits; for example, level 6 gives levels/level_006.xml.
			File.WriteAllText(Path.Combine(dir, string.Format("level_{0:000}.xml", level)), download);
		}
		// Level rows are 0-based, so Play(2) sets currentLevel to 1 and rewrites levels[1].
		Data.Instance.levelsData.currentLevel = level - 1;
		Data.Instance.levelsData.levels[level - 1] = new int[] { 1, 0, 0, 0, 0 };
		// Registering the builder lets LoadScene build the scene each time it is loaded.
		EngineHost.RegisterScene("level_legacy", Scene);
		EngineHost.LoadScene("level_legacy");
		Settle();
	}

	/// <summary>Runs until the board has stopped moving or the level's end has opened a window.</summary>
	static void Settle()
	{
		int calm = 0;
		// Runs at most 600 frames. It stops after three calm frames in a row, or as soon as the
		// PreGame banner or the out-of-time window exists.
		for (int i = 0; i < 600 && calm < 3 && GameObject.Find("PreGame(Clone)") == null && GameObject.Find("OutOfTimeWindow(Clone)") == null; i++)
		{
			EngineHost.Frame();
			// A frame is calm when the board is not frozen and no iTween is running; any other
			// frame resets the run to 0.
			calm = !game.freeze && Object.FindObjectOfType(typeof(iTween)) == null ? calm + 1 : 0;
		}
	}

	static void Press(string path)
	{
		// The frame before lets a window that has just opened start, and the frame after lets the
		// press take effect.
		EngineHost.Frame();
		GameObject.Find(path).GetComponent<tk2dButton>().Press();
		EngineHost.Frame();
	}

	static bool Shown(string name)
	{
		return EngineHost.RunUntil(delegate { return GameObject.Find(name) != null; }, 500);
	}

	/// <summary>A level file from rows of cells (top row first): a letter per block, '.' for none.</summary>
	static string Board(string settings, string[] rows, params string[] blocks)
	{
		string xml = "<map_settings max_x=\"" + rows[0].Length + "\" max_y=\"" + rows.Length + "\" " + settings + ">\n";
		for (int y = 0; y < rows.Length; y++)
			for (int x = 0; x < rows[0].Length; x++)
				if (rows[rows.Length - 1 - y][x] != '.')
					xml += "<block x=\"" + x + "\" y=\"" + y + "\" id=\"regular_block_" + Colours[rows[rows.Length - 1 - y][x]] + "\"/>\n";
		foreach (string block in blocks)
			xml += block + "\n";
		return xml + "</map_settings>";
	}

	static readonly Dictionary<char, string> Colours = new Dictionary<char, string> { { 'r', "red" }, { 'g', "green" }, { 'y', "yellow" }, { 'b', "blue" }, { 'p', "pink" } };

	static int Count(BoxController.BoxColor colour)
	{
		int n = 0;
		// Scans only the 9 by 9 area from (0,0); boxes outside it are not counted.
		for (int y = 0; y < 9; y++)
			for (int x = 0; x < 9; x++)
				if (game.GetBox(x, y) != null && game.GetBox(x, y).color == colour)
					n++;
		return n;
	}

	static void Tap(int x, int y)
	{
		game.GetBox(x, y).btn.Press();
		Settle();
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<tk2dTextMesh>().text;
	}

	[Fact]
	public void LevelFileBuildsTheBoard()
	{
		Play(2);

		// Level 2 sets a time limit, so the HUD title reads Time and clickLimit is 0.
		Assert.Equal(new List<int> { 1, 0, 3 }, Data.Instance.levelsData.currentTarget);
		Assert.Equal(new List<int> { 20, 1 }, Data.Instance.levelsData.targetParams[0]);
		Assert.Equal(120, hud.timeLimit);
		Assert.Equal(0, hud.clickLimit);
		Assert.Equal(1500, Data.Instance.levelsData.scoreForStars[2]);
		Assert.Equal(81, game.blocks_finish_info[2].total_blocks);
		Assert.Equal(BoxController.BoxType.FixElement, game.GetBox(0, 4).type);
		Assert.True(game.GetBox(4, 4).granite && game.GetBox(4, 4).Set_Get_Lock);
		Assert.True(game.GetBox(3, 4).Set_Get_Lock);
		Assert.True(game.GetBox(4, 7).IS_KEY);
		Assert.True(game.GetBox(2, 1).Set_Get_Grass);
		Assert.Equal(BoxController.BoxColor.glass, game.GetBox(2, 6).color);
		Assert.Equal(2, game.GetBox(6, 6).lava_level);
		Assert.Equal(2, game.GetBox(4, 2).SetLevelWooden);
		Assert.Equal("cup", game.GetBox(1, 7).artefact_use.NameArtefact);
		Assert.True(DataId.Artefact_Data_Base.ContainsKey("coin"));
		Assert.Equal("Time", Text("Interface/interface_top/time_or_steps/title"));
		Assert.Equal("Target: 20 color of Green\nTarget: 500\nTarget: 1 treasures\n", Text("Interface/text_target"));

		// Play(4) rebuilds everything, so the asserts below read only level 4.
		Play(4);
		Assert.Equal(BoxController.BoxType.Gnome, game.GetBox(4, 8).type);
		Assert.Equal(BoxController.BoxColor.Red, game.GetBox(2, 6).color);
		Assert.Equal(30, hud.clickLimit);
	}

	[Fact]
	public void StartRowFollowsThisLevelsHeight()
	{
		// Level 1 runs first so that the static currentYLevel holds its value; level 3 must then
		// set its own.
		Play(1);
		Play(3);

		Assert.Equal(3, GameplayController.currentYLevel);
		Assert.NotNull(game.GetBox(0, 10));
		Assert.Null(game.GetBox(0, 11));
	}

	[Fact]
	public void TapRemovesTheGroupScoresAndSpendsAClick()
	{
		Play(1);

		Tap(0, 0);

		// Tapping (0,0) on level 1 scores 90 and takes the click count from 20 to 19.
		Assert.Equal(90, Data.Instance.levelsData.currentScore);
		Assert.Equal(19, hud.clickLimit);
		Assert.Equal("19", Text("Interface/interface_top/time_or_steps/value"));
		Assert.Equal("90", Text("Interface/text_score"));
		Assert.Equal(BoxController.BoxColor.Blue, game.GetBox(0, 0).color);
		Assert.Null(game.GetBox(2, 6));
	}

	[Fact]
	public void TilesFallSlideScrollRefillAndAStuckBoardEnds()
	{
		Play(1);
		// Three taps at the bottom-left corner; afterwards (8,0) is empty.
		Tap(0, 0);
		Tap(0, 0);
		Tap(0, 0);
		Assert.Equal(BoxController.BoxColor.Green, game.GetBox(0, 0).color);
		Assert.Null(game.GetBox(8, 0));

		// Ten rows: the top one red over a board without pairs, but for one below the first screen.
		string[] rows = { "rrrrrrrrr", "gygygygyg", "ygygygygy", "gygygygyg", "ygygygygy", "gygygygyg", "ygygygygy", "gygygygyg", "ygygygygy", "ybrbrbrbr" };
		// The board is ten rows high and loads with currentYLevel 1; removing the red top row at y
		// 9 brings it to 0.
		Play(5, Board("target_type=\"0\" target_params=\"100000\" score_stars=\"1,2,3\" click_limit=\"9\"", rows));
		Assert.Equal(1, GameplayController.currentYLevel);
		Tap(0, 9);
		Assert.Equal(0, GameplayController.currentYLevel);
		// Rows are read bottom up, so (0,0) is the y of "ybrbrbrbr" and (0,1) is the y of
		// "ygygygygy", the only pair. Once it is gone no group is left, and the level ends with
		// the lose banner.
		Tap(0, 0);
		Assert.Equal(BoxController.BoxColor.Green, game.GetBox(0, 0).color);
		Assert.True(Shown("PreGame(Clone)"));
		Assert.Equal("lose", GameObject.Find("PreGame(Clone)").GetComponent<tk2dSprite>().spriteName);

		Play(4);
		BoxController tapped = null;
		// Scans from the bottom row, left to right, and stops at the first box for which
		// NeighborsCount reports a neighbour.
		for (int y = 0; y < 9 && tapped == null; y++)
			for (int x = 0; x < 9 && tapped == null; x++)
				if (game.GetBox(x, y) != null && game.GetBox(x, y).NeighborsCount() > 0)
					tapped = game.GetBox(x, y);
		tapped.btn.Press();
		Settle();
		Assert.Equal(81, game.blocks_finish_info[0].total_blocks);
		// After the refill every column has a box in the top row, y 8.
		for (int x = 0; x < 9; x++)
			Assert.NotNull(game.GetBox(x, 8));
	}

	[Fact]
	public void NarrowBoardStaysCentredAsItScrolls()
	{
		// The board is seven columns wide and eleven rows high, so it scrolls twice while it must
		// stay at OFFSET_X.
		string[] rows = { "rrrrrrr", "bbbbbbb", "gygygyg", "ygygygy", "gygygyg", "ygygygy", "gygygyg", "ygygygy", "gygygyg", "ygygygy", "ybrbrbr" };
		Play(5, Board("target_type=\"0\" target_params=\"100000\" score_stars=\"1,2,3\" click_limit=\"9\"", rows));

		Tap(0, 9);
		Assert.Equal(1, GameplayController.currentYLevel);
		Assert.Equal(LevelsData.OFFSET_X, game.transform.position.x);
		Tap(0, 9);
		Assert.Equal(0, GameplayController.currentYLevel);
		Assert.Equal(LevelsData.OFFSET_X, game.transform.position.x);
	}

	[Fact]
	public void TileFeatures()
	{
		// Letters give plain blocks. The extra elements add a rune, treasure, lava, glass, wooden
		// planks, locks, granite, a big artefact, a gnome, grass and a key at their cells, all
		// read bottom up.
		string[] rows = { "gpypy", ".ybyb", "b.p..", ".r...", ".r..." };
		Play(6, Board("target_type=\"4\" target_params=\"1\" second_target_type=\"3\" second_target_params=\"1\" score_stars=\"1,2,3\" click_limit=\"9\"", rows,
			"<block x=\"0\" y=\"3\" id=\"regular_block_green\" rune=\"true\" vert=\"vertical\"/>",
			"<block x=\"1\" y=\"2\" id=\"regular_block_red\" art=\"cup\"/>",
			"<block x=\"3\" y=\"2\" id=\"regular_block_lava\" destroy_level=\"1\"/>",
			"<block x=\"4\" y=\"2\" id=\"regular_block_green\" glass=\"true\"/>",
			"<block x=\"0\" y=\"1\" id=\"block_wooden\" wooden_planks_level=\"1\"/>",
			"<block x=\"2\" y=\"1\" id=\"regular_block_red\" lock=\"true\"/>",
			"<block x=\"3\" y=\"1\" id=\"obstackle_granite\" lock=\"true\"/>",
			"<block x=\"4\" y=\"1\" id=\"regular_block_big_artefact\" attach_id=\"1\" bigart_icon=\"big_1\"/>",
			"<block x=\"0\" y=\"0\" id=\"gnome\" trapped_id=\"trapped_red\"/>",
			"<block x=\"2\" y=\"0\" id=\"regular_block_red\" grass=\"true\"/>",
			"<block x=\"3\" y=\"0\" id=\"regular_block_glass\" destroy_level=\"1\"/>",
			"<block x=\"4\" y=\"0\" id=\"lock_key\"/>"));
		string bigArt = null;
		// Records the name the big artefact reports when it is used; the test expects "4:1" after
		// the tap at (4,0).
		game.event_used_art += delegate(string name) { bigArt = name; };
		Assert.Null(game.GetBox(0, 3));
		Assert.Equal(20, Data.Instance.levelsData.currentScore);

		Tap(1, 0);
		Assert.False(game.GetBox(2, 0).Set_Get_Grass);
		Assert.True(game.GetBox(2, 1).Set_Get_Lock);
		Assert.True(game.GetBox(1, 0).show_art);
		Assert.Equal(BoxController.BoxColor.Blue, game.GetBox(0, 0).color);
		Assert.Equal(1, game.blocks_finish_info[0].gnomes_collected);
		// The starting score of 20 is kept as the first term, so each later gain is its own number
		// in the sum.
		Assert.Equal(20 + 500 + 30 + 1000 + 10, Data.Instance.levelsData.currentScore);

		// The tap at (4,0), the lock_key block, opens the lock at (2,1) and uses the big artefact.
		Tap(4, 0);
		Assert.False(game.GetBox(2, 1).Set_Get_Lock);
		Assert.Equal("4:1", bigArt);
		Assert.Equal(BoxController.BoxColor.Green, game.GetBox(4, 0).color);
		Assert.False(game.GetBox(4, 0).SetGlassActive);
		Assert.Equal(BoxController.BoxColor.Yellow, game.GetBox(3, 0).color);

		Tap(1, 0);
		Assert.Equal(1, game.blocks_finish_info[1].treasures_collected);
		Tap(2, 0);
		Assert.Equal(BoxController.BoxColor.Pink, game.GetBox(2, 0).color);
	}

	[Fact]
	public void BoostButtons()
	{
		Play(1);
		// btn_group gathers red into the 3 by 4 block at x 0..2, y 5..8; btn_color_replace then
		// keeps the red and green counts.
		Press("Interface/interface_down/btn_group");
		for (int y = 5; y < 9; y++)
			for (int x = 0; x < 3; x++)
				Assert.Equal(BoxController.BoxColor.Red, game.GetBox(x, y).color);
		int red = Count(BoxController.BoxColor.Red), green = Count(BoxController.BoxColor.Green);
		Press("Interface/interface_down/btn_color_replace");
		Assert.Equal(red, Count(BoxController.BoxColor.Red));
		Assert.Equal(green, Count(BoxController.BoxColor.Green));

		// Each boost button arms the next tap: the drill takes the score from 0 to 90, the rocket
		// drill to 170, and colour clears every box of the tapped colour.
		Press("Interface/interface_down/btn_drill");
		Tap(0, 0);
		Assert.Equal(90, Data.Instance.levelsData.currentScore);
		Assert.Null(game.GetBox(0, 8));
		Press("Interface/interface_down/btn_rocket_drill");
		Tap(0, 0);
		Assert.Equal(170, Data.Instance.levelsData.currentScore);
		BoxController.BoxColor colour = game.GetBox(0, 0).color;
		Press("Interface/interface_down/btn_color");
		Tap(0, 0);
		Assert.Equal(0, Count(colour));
		int score = Data.Instance.levelsData.currentScore;
		Press("Interface/interface_down/btn_hammer");
		Tap(0, 0);
		// The hammer adds 10 and TNT 90 more, and the click limit is still 20 after all the boost
		// taps.
		Assert.Equal(score + 10, Data.Instance.levelsData.currentScore);
		Press("Interface/interface_down/btn_tnt");
		Tap(4, 1);
		Assert.Equal(score + 10 + 90, Data.Instance.levelsData.currentScore);
		Assert.Equal(20, hud.clickLimit);

		Play(2);
		Press("Interface/interface_down/btn_visible");
		// On level 2, btn_visible shows the treasure icon at (1,7).
		Assert.True(game.GetBox(1, 7).art_icon.gameObject.activeSelf);

		Play(3);
		Press("Interface/interface_down/btn_color_replace");
		Assert.Equal(BoxController.BoxColor.NoGen2, game.GetBox(4, 5).color);
		Assert.Equal(BoxController.BoxColor.NoGen2, game.GetBox(4, 6).color);
	}

	[Fact]
	public void ClearedBoardWinsAndShowsTheResult()
	{
		Play(1);
		// The stored row before the win holds a score of 20000 and 2 stars. After the win the
		// stars become 3, the score stays, and the last field becomes 1.
		Data.Instance.levelsData.levels[0] = new int[] { 1, 20000, 2, 0, 0 };
		// Eight taps and a ninth press clear level 1's board. The last press is not followed by
		// Settle, so Shown waits for the result.
		int[,] taps = { { 0, 0 }, { 0, 0 }, { 0, 0 }, { 2, 0 }, { 1, 0 }, { 0, 0 }, { 2, 0 }, { 1, 0 } };
		for (int i = 0; i < taps.GetLength(0); i++)
			Tap(taps[i, 0], taps[i, 1]);
		game.GetBox(0, 0).btn.Press();

		Assert.True(Shown("PreGame(Clone)"));
		Assert.Equal("win", GameObject.Find("PreGame(Clone)").GetComponent<tk2dSprite>().spriteName);
		// 810 from the groups plus the clear-all prize.
		Assert.Equal(810 + ProfileData.PRIZE_CLEAR_ALL_LEVEL, Data.Instance.levelsData.currentScore);
		Assert.True(Shown("LevelCompleteWindow"));
		LevCompleteWindowController result = GameObject.Find("LevelCompleteWindow").GetComponent<LevCompleteWindowController>();
		Assert.True(result.levelWin);
		Assert.Equal(3, result.star);
		Assert.False(result.highScoreFlag);
		EngineHost.Frame();
		Assert.Equal(new int[] { 1, 20000, 3, 0, 1 }, Data.Instance.levelsData.levels[0]);
		Assert.Equal(1, Data.Instance.levelsData.levels[1][0]);
	}

	[Fact]
	public void ColourTargetCountsOnlyItsColour()
	{
		Play(2);

		// Of the two deleted boxes only one has the target colour, so the count is 1.
		game.DelBox(game.GetBox(1, 1));
		game.DelBox(game.GetBox(3, 4));

		Assert.Equal(1, game.blocks_finish_info[0].blocks_count_of_color);
	}

	[Fact]
	public void ClickAndTimeLimitsEndTheLevel()
	{
		Play(1);
		// With one click left, the tap scores 90, spends that click and opens the out-of-time
		// window.
		hud.clickLimit = 1;
		Tap(0, 0);
		Assert.Equal(90, Data.Instance.levelsData.currentScore);
		Assert.True(Shown("OutOfTimeWindow(Clone)"));
		// Gems are set to exactly the price of five moves, so buying leaves 0 gems and sets the
		// counter to 5.
		Data.Instance.profileData.gems = ProfileData.BUY_STEP_5_MOVES;
		Press("OutOfTimeWindow(Clone)/buy_more_time");
		Assert.Equal(0, Data.Instance.profileData.gems);
		Assert.Equal("5", Text("Interface/interface_top/time_or_steps/value"));
		Settle();
		Tap(0, 0);
		Assert.Equal(180, Data.Instance.levelsData.currentScore);

		Play(2);
		// At 0.3 s a frame, level 2's 120-second clock runs out while Shown waits.
		EngineHost.FrameTime = 0.3f;
		Assert.True(Shown("OutOfTimeWindow(Clone)"));
		Assert.Equal("0:00", Text("Interface/interface_top/time_or_steps/value"));
		Data.Instance.profileData.gems = ProfileData.BUY_STEP_5_MOVES;
		Press("OutOfTimeWindow(Clone)/buy_more_time");
		// Buying adds 15 seconds, which run out again before the window is closed.
		Assert.Equal("0:15", Text("Interface/interface_top/time_or_steps/value"));
		Assert.True(Shown("OutOfTimeWindow(Clone)"));
		Press("OutOfTimeWindow(Clone)/close_button");
		Assert.Equal("lose", GameObject.Find("PreGame(Clone)").GetComponent<tk2dSprite>().spriteName);
		Assert.True(Shown("LevelCompleteWindow"));
		Assert.False(GameObject.Find("LevelCompleteWindow").GetComponent<LevCompleteWindowController>().levelWin);
	}

	[Fact]
	public void PauseResumeExitAndRestart()
	{
		Play(1);
		Press("Interface/pauseBtn");
		Press("GamePauseWindow/buttons/resume_button");
		Press("Interface/pauseBtn");
		// Restart opens the exit window, and its exit button returns to the same game, as the tap
		// scoring 90 shows.
		Press("GamePauseWindow/buttons/restart_button");
		Press("GameExitWindow/buttons/exit_button");
		Tap(0, 0);
		Assert.Equal(90, Data.Instance.levelsData.currentScore);

		// Escape opens a message window, and closing it keeps the game going.
		EngineHost.KeyUp(KeyCode.Escape);
		EngineHost.Frame();
		Press("MessageWindow(Clone)/closeButton");
		Assert.Null(GameObject.Find("MessageWindow(Clone)"));
		Tap(0, 0);
		Assert.Equal(180, Data.Instance.levelsData.currentScore);

		GameplayController first = game;
		// Restart confirmed with close_button costs one life and builds a new GameplayController
		// with a score of 0.
		Data.Instance.profileData.lives = 5;
		Press("Interface/pauseBtn");
		Press("GamePauseWindow/buttons/restart_button");
		Press("GameExitWindow/buttons/close_button");
		EngineHost.Frame();
		Assert.NotSame(first, game);
		Assert.Equal(4, Data.Instance.profileData.lives);
		Settle();
		Assert.Equal(0, Data.Instance.levelsData.currentScore);

		// Escape, then OK, ends the level as a loss.
		EngineHost.KeyUp(KeyCode.Escape);
		EngineHost.Frame();
		Press("MessageWindow(Clone)/okButton");
		Assert.True(Shown("LevelCompleteWindow"));
		Assert.False(GameObject.Find("LevelCompleteWindow").GetComponent<LevCompleteWindowController>().levelWin);

		Play(2);
		Press("Interface/pauseBtn");
		string clock = Text("Interface/interface_top/time_or_steps/value");
		// While the game is paused, 130 one-second frames leave the clock text unchanged.
		EngineHost.FrameTime = 1f;
		EngineHost.RunFrames(130);
		Assert.Equal(clock, Text("Interface/interface_top/time_or_steps/value"));
	}

	[Fact]
	public void LastGroupRevealingATreasureWins()
	{
		// Two columns: red at (0,0) and (1,0), green at (0,1), and a red block holding a cup at
		// (1,1). Tapping (0,0) clears the three reds, collects the treasure and wins.
		Play(6, Board("target_type=\"3\" target_params=\"1\" score_stars=\"1,2,3\" click_limit=\"9\"", new string[] { "g.", "rr" },
			"<block x=\"1\" y=\"1\" id=\"regular_block_red\" art=\"cup\"/>"));

		Tap(0, 0);

		Assert.True(Shown("PreGame(Clone)"));
		Assert.Equal("win", GameObject.Find("PreGame(Clone)").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal(1, game.blocks_finish_info[0].treasures_collected);
	}
}
