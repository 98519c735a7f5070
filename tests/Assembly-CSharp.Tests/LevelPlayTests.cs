/*
 * Drives whole level sessions frame by frame and checks what the level code leaves behind: the
 * field dictionary, HUD texts, stored results, lives, gems and opened windows. Each fact seeds the
 * random generator, opens a level through LevelScene, then plays with its Tap, UseBoost, Press,
 * Settle and PlayUntil helpers. LevelScene.Open calls GameWorld.Fresh, registers the prefabs and a
 * scene builder that makes only the objects, children and components the level code looks up by
 * name, and loads that scene. Settle should follow Open and each tap before the field is read,
 * because blocks and camera are only at rest once both state fields report Complead. WithTutorial
 * and withBoosts are read and cleared by the next Build, so they are set before Open.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Open sets only currentLevel and lives on Data.Instance itself; facts that depend on gems, stored
/// level results, the ad counter or boost stock set those fields before playing.
/// </summary>
public class LevelPlayTests
{
	[Fact]
	public void LevelStartBuildsTheFieldFliesDownThenPlays()
	{
		// The seed fixes the generated colours, so the block kinds checked at (7, 8) and (1, 8)
		// are tied to seed 1 on index 2.
		UnityEngine.Random.seed = 1;
		LevelScene.Open(2);
		GameProcessController gpc = LevelScene.Gpc;

		// Right after Open the fly-in camera component is on and the game controller is off;
		// RunUntil allows up to 200 frames for the hand-over between them.
		Assert.True(gpc.GetComponent<FirstFlyCameraController>().enabled);
		Assert.True(EngineHost.RunUntil(delegate { return gpc.enabled; }, 200));
		Assert.False(gpc.GetComponent<FirstFlyCameraController>().enabled);
		// CurrentLevel is the view's row step, not the level index: with 3 the field's y is -3 *
		// OFFSET_Y, the same rule the view-step fact checks against the rows-below label.
		Assert.Equal(3, gpc.CurrentLevel);
		Assert.Equal(-3f * LevelsData.OFFSET_Y, gpc.transform.position.y);
		Assert.Equal(BlockData.BLOCK_TYPE.TNT, gpc.blocksData[new Position(7, 8)].Data.type);
		Assert.Equal(BlockData.BLOCK_COLOR.RED, gpc.blocksData[new Position(7, 8)].Data.color);
		Assert.Equal(BlockData.BLOCK_TYPE.BOMB_BLOCK, gpc.blocksData[new Position(1, 8)].Data.type);
		Assert.False(gpc.blocksData.ContainsKey(new Position(0, 11)));
		// 9 * 12 - 2 = 106 stored blocks, and (0, 11) is one of the cells left without an entry.
		Assert.Equal(9 * 12 - 2, gpc.blocksData.Count);
		// Only REGULAR blocks are checked against the level's GenerationColor list, so the TNT and
		// bomb blocks above are skipped.
		foreach (BaseBlock block in gpc.blocksData.Values)
		{
			if (block.Data.type == BlockData.BLOCK_TYPE.REGULAR)
				Assert.Contains(block.Data.color, gpc.lvlSettings.GenerationColor);
		}
		// Moves parses the HUD's steps text rather than reading a model field.
		Assert.Equal(30, LevelScene.Moves);

		// Text starting with '<' is written as the level's update file instead of copying a stored
		// one: a field with max_x 9, max_y 5, two generation colours, stars at 500/1000/1500 and a
		// click limit of 20.
		LevelScene.Open(0, "<map_settings max_x=\"9\" max_y=\"5\" target_type=\"0\" target_params=\"1000\" use_generation_color=\"0,1\" score_stars=\"500,1000,1500\" click_limit=\"20\">\n</map_settings>");
		LevelScene.Settle();
		// With this five-row map CurrentLevel stays 0 and no complete window is open before the
		// first tap.
		Assert.Equal(0, LevelScene.Gpc.CurrentLevel);
		Assert.Null(GameObject.Find("LevelCompleteWindow(Clone)"));
		// Group(UNKNOWN) returns any visible plain block that has a partner, so the tap removes a
		// group and the score becomes positive.
		LevelScene.Tap(LevelScene.Group(BlockData.BLOCK_COLOR.UNKNOWN));
		LevelScene.Settle();
		Assert.True(Data.Instance.levelsData.currentScore > 0);
	}

	[Fact]
	public void TappingAGroupRemovesItScoresSpendsAMoveAndShowsItOnTheHud()
	{
		LevelScene.Open(0);
		LevelScene.Settle();
		BaseBlock tapped = LevelScene.Gpc.blocksData[new Position(1, 1)];

		// The HUD is read one frame after the tap: a group of 9 scores 10 * 9 * 9 = 810 against
		// the 1000 target, and the moves value reads 19.
		LevelScene.Tap(1, 1);
		EngineHost.Frame();
		Transform top = GameObject.Find("_Interface/interface_top").transform;
		Assert.Equal("810", top.Find("levelScore").GetComponent<MySpriteFont>().text);
		Assert.Equal("810/1000", top.Find("mission_title").GetComponent<MySpriteFont>().text);
		Assert.Equal("icon_info_bg_point", top.Find("icon_mission").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("19", top.Find("time_or_steps/value").GetComponent<MySpriteFont>().text);
		Assert.Equal("moves", top.Find("time_or_steps/title").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("icon_info_bg_star_filled", top.Find("score_stage1").GetComponent<tk2dSprite>().spriteName);
		Assert.Equal("icon_info_bg_star_empty", top.Find("score_stage2").GetComponent<tk2dSprite>().spriteName);
		// The first star marker sits in proportion 500 to 1500 along a 157-wide span from x 130:
		// 130 + 157 * 500 / 1500 ≈ 182.333, compared to three places.
		Assert.Equal(130 + 157 * 500f / 1500f, top.Find("score_stage1").localPosition.x, 3);
		// The progress clip width is the score's share of the top threshold: 810 / 1500 = 0.54.
		Assert.Equal(810f / 1500f, top.Find("score_progress").GetComponent<tk2dClippedSprite>().ClipRect.width, 3);
		// Each removed block leaves one score pop-up under GameField, so nine pop-ups each show
		// 810 / 9 = 90.
		List<string> popUps = new List<string>();
		foreach (Transform child in GameObject.Find("GameField").transform)
		{
			if (child.name == "ScoreViewerPrefab(Clone)")
				popUps.Add(child.GetComponent<tk2dTextMesh>().text);
		}
		Assert.Equal(9, popUps.Count);
		Assert.All(popUps, delegate(string text) { Assert.Equal("90", text); });
		Assert.NotNull(GameObject.Find("CFX_Hit_B RED"));
		// After 60 frames no pop-up is left under GameField.
		EngineHost.RunFrames(60);
		Assert.Null(GameObject.Find("GameField/ScoreViewerPrefab(Clone)"));
		LevelScene.Settle();

		// A destroyed engine object compares equal to null through the overloaded ==, so this
		// shows the tapped block was destroyed and not just dropped from the dictionary.
		Assert.True(tapped == null);
		Assert.Equal(10 * 9 * 9, Data.Instance.levelsData.currentScore);
		Assert.Equal(19, LevelScene.Moves);

		// Seed 7 on index 1 is expected to hold a plain, unlocked block with no same-colour
		// partner; the loop keeps the first one met.
		UnityEngine.Random.seed = 7;
		LevelScene.Open(1);
		LevelScene.Settle();
		BaseBlock lone = null;
		foreach (BaseBlock block in LevelScene.Gpc.blocksData.Values)
		{
			if (lone == null && block.Data.type == BlockData.BLOCK_TYPE.REGULAR && !block.GetObstacles.GetLockMatch && !block.CheckBlockMatch())
				lone = block;
		}
		int count = LevelScene.Gpc.blocksData.Count;

		// A lone block is no group: the tap must leave the block count and the score of 0
		// unchanged.
		LevelScene.Tap(lone);
		LevelScene.Settle();

		Assert.True(lone != null);
		Assert.Equal(count, LevelScene.Gpc.blocksData.Count);
		Assert.Equal(0, Data.Instance.levelsData.currentScore);
	}

	[Fact]
	public void BlocksFallThenSlideLeft()
	{
		LevelScene.Open(0);
		LevelScene.Settle();
		// The block at (0, 3) is kept so its fall can be followed: removing the group under it
		// brings it three rows down to (0, 0).
		BaseBlock blue = LevelScene.Gpc.blocksData[new Position(0, 3)];

		LevelScene.Tap(0, 0);
		LevelScene.Settle();

		Assert.Same(blue, LevelScene.Gpc.blocksData[new Position(0, 0)]);
		// At rest in row 0 its local y is -4 * OFFSET_Y and its z is back to 0.
		Assert.Equal(-4f * LevelsData.OFFSET_Y, blue.transform.localPosition.y);
		Assert.Equal(0f, blue.transform.localPosition.z, 3);
		// After two more taps at (0, 0) this block moves from column 3 to column 0, so the emptied
		// columns close up leftward and column 8 is left with no block in row 0.
		BaseBlock green = LevelScene.Gpc.blocksData[new Position(3, 0)];

		LevelScene.Tap(0, 0);
		LevelScene.Settle();
		LevelScene.Tap(0, 0);
		LevelScene.Settle();

		Assert.Same(green, LevelScene.Gpc.blocksData[new Position(0, 0)]);
		// Column 0 gives local x -4 * OFFSET_X, matching the row rule for y.
		Assert.Equal(-4f * LevelsData.OFFSET_X, green.transform.localPosition.x);
		Assert.False(LevelScene.Gpc.blocksData.ContainsKey(new Position(8, 0)));

		// Taps groups until the field is empty, saving score and block count before each tap; the
		// last tap clears last blocks for 10 * last * last plus PRIZE_CLEAR_ALL_LEVEL, e.g. a
		// final pair adds 40 plus the prize.
		int score = 0, last = 0;
		while (LevelScene.Gpc.blocksData.Count > 0)
		{
			score = Data.Instance.levelsData.currentScore;
			last = LevelScene.Gpc.blocksData.Count;
			LevelScene.Tap(LevelScene.Group(BlockData.BLOCK_COLOR.UNKNOWN));
			LevelScene.Settle();
		}
		Assert.Equal(score + 10 * last * last + ProfileData.PRIZE_CLEAR_ALL_LEVEL, Data.Instance.levelsData.currentScore);
	}

	[Fact]
	public void ViewStepsDownAsTopRowsEmptyAndRefillingLevelsRefill()
	{
		// Seed 3 on index 2 starts with the view at step 3; for up to 30 taps the highest visible
		// matching plain block is tapped, emptying the top rows so the view steps down.
		UnityEngine.Random.seed = 3;
		LevelScene.Open(2);
		GameProcessController gpc = LevelScene.Gpc;
		LevelScene.Settle();
		for (int i = 0; i < 30 && gpc.CurrentLevel == 3; i++)
		{
			BaseBlock top = null;
			foreach (BaseBlock block in gpc.blocksData.Values)
			{
				if (block != null && gpc.IsPositionVisible(block) && block.Data.type == BlockData.BLOCK_TYPE.REGULAR && block.CheckBlockMatch() && (top == null || block.Data.Y > top.Data.Y))
					top = block;
			}
			LevelScene.Tap(top.Data.X, top.Data.Y);
			LevelScene.Settle();
		}

		Assert.True(gpc.CurrentLevel < 3);
		// The view's y follows -CurrentLevel * OFFSET_Y and the rows-below label prints the same
		// number.
		Assert.Equal(-gpc.CurrentLevel * LevelsData.OFFSET_Y, gpc.transform.position.y, 3);
		Assert.Equal("Rows Below: " + gpc.CurrentLevel, GameObject.Find("rowsBelow").GetComponent<tk2dTextMesh>().text);

		// Seed 5 on index 3: the group tapped at (1, 6) is removed and the field is expected to be
		// refilled back to 81 blocks.
		UnityEngine.Random.seed = 5;
		LevelScene.Open(3);
		LevelScene.Settle();
		gpc = LevelScene.Gpc;
		LevelScene.Tap(1, 6);
		LevelScene.Settle();

		Assert.Equal(81, gpc.blocksData.Count);
		Assert.True(Data.Instance.levelsData.currentScore > 0);
		// Every key must equal the position rebuilt from the block it holds, so refilled and
		// fallen blocks are filed under their own coordinates.
		foreach (KeyValuePair<Position, BaseBlock> cell in gpc.blocksData)
			Assert.Equal(cell.Key, new Position(cell.Value));

		// Same 9 by 9 size given as text with refilling on and one refiling_block entry of type 1
		// at probability 100; after one group the count is expected below 81 and no gnome on the
		// field.
		LevelScene.Open(3, "<map_settings max_x=\"9\" max_y=\"9\" target_type=\"0\" target_params=\"1000\" use_generation_color=\"0,1\" score_stars=\"500,1000,1500\" click_limit=\"20\" refilling=\"true\">\n"
			+ "<refiling_block type=\"1\" probability=\"100\"/>\n</map_settings>");
		LevelScene.Settle();
		LevelScene.Tap(LevelScene.Group(BlockData.BLOCK_COLOR.UNKNOWN));
		LevelScene.Settle();
		Assert.True(LevelScene.Gpc.blocksData.Count < 81);
		Assert.Equal(0, LevelScene.Gpc.GetCountGnome());
	}

	[Fact]
	public void WinSavesTheResultOpensTheNextLevelAndGoesOnPastTheAd()
	{
		// level_001 is copied from the test resources as the update for index 5, written as
		// level_006.xml.
		LevelScene.Open(5, "level_001");
		LevelsData levels = Data.Instance.levelsData;
		// Each stored result is five ints; index 6 starts all zero so the win can be seen
		// unlocking it through entry 0.
		levels.levels[5] = new int[] { 1, 0, 0, 0, 0 };
		levels.levels[6] = new int[] { 0, 0, 0, 0, 0 };
		Data.Instance.profileData.gems = 10;
		// The ad counter is set before the win; the test expects the next press not to start
		// loading at once and the map to be loaded one frame later.
		Chartboost.CBUIManager.chartboostCounter = 1;

		// PlayUntil taps groups until the complete window exists; one more frame lets its
		// controller fill in.
		GameObject window = LevelScene.PlayUntil("LevelCompleteWindow(Clone)");
		EngineHost.Frame();

		Assert.True(window.GetComponent<LevCompleteWindowController>().levelWin);
		Assert.True(levels.currentScore >= 1500);
		// After the win entry 1 holds the score, entry 2 the three stars and entries 3 and 4 are
		// 1; gems go from 10 to 11 and lives from 5 to 6.
		Assert.Equal(new int[] { 1, levels.currentScore, 3, 1, 1 }, levels.levels[5]);
		Assert.Equal(1, levels.levels[6][0]);
		Assert.Equal(11, Data.Instance.profileData.gems);
		Assert.Equal(6, Data.Instance.profileData.lives);
		// The saved preferences text contains the score followed by ",3", the stars.
		Assert.Contains(levels.currentScore + ",3", PlayerPrefsDict.GetValue("levels", "levels_data"));

		window.transform.Find("button_next").GetComponent<tk2dButton>().Press();
		Assert.False(Application.isLoadingLevel);
		EngineHost.Frame();
		Assert.Equal("map", Application.loadedLevelName);
	}

	[Fact]
	public void WinOnTheLastLevelStillSaves()
	{
		// last is the highest stored level index, so there is no following level to unlock.
		int last = Data.Instance.levelsData.levels.Count - 1;
		LevelScene.Open(last, "level_001");
		Data.Instance.levelsData.levels[last] = new int[] { 1, 0, 0, 0, 0 };
		Data.Instance.profileData.lives = 3;

		LevelScene.PlayUntil("LevelCompleteWindow(Clone)");
		EngineHost.Frame();

		// Lives go from 3 to 4, the same one-life reward as in the previous fact.
		Assert.Equal(4, Data.Instance.profileData.lives);
		Assert.Equal(1, Data.Instance.levelsData.levels[last][4]);
	}

	[Fact]
	public void OutOfTimeOffersMoreTimeForGemsThenEndsTheLevel()
	{
		// Index 1 under seed 1 runs on time; FrameTime of 1/3 s makes each frame take a third of a
		// second so the limit runs out within 400 frames.
		UnityEngine.Random.seed = 1;
		LevelScene.Open(1);
		// Gems are set to the five-moves price plus 3, so one purchase leaves exactly 3.
		Data.Instance.profileData.gems = ProfileData.BUY_STEP_5_MOVES + 3;
		EngineHost.FrameTime = 1f / 3f;
		TimeAndClick limit = LevelScene.Gpc.GetComponent<TimeAndClick>();

		GameObject offer = null;
		Assert.True(EngineHost.RunUntil(delegate { return (offer = GameObject.Find("OutOfTimeWindow(Clone)")) != null; }, 400));
		EngineHost.Frame();
		offer.transform.Find("buy_more_time").GetComponent<tk2dButton>().Press();
		EngineHost.Frame();

		Assert.Equal(3, Data.Instance.profileData.gems);
		// Buying puts the limiter back in Time mode with more than 10 seconds; at 1/3 s per frame
		// the offer is expected again within 60 frames, about 20 s.
		Assert.Equal(TimeAndClick.ModeGame.Time, limit.Status);
		Assert.True(limit.time > 10f);
		Assert.True(EngineHost.RunUntil(delegate { return (offer = GameObject.Find("OutOfTimeWindow(Clone)")) != null; }, 60));
		EngineHost.Frame();
		// Closing the second offer ends the level as a loss: levelWin is false and entry 2 of
		// level 1 stays 0.
		offer.transform.Find("close_button").GetComponent<tk2dButton>().Press();
		EngineHost.Frame();

		GameObject window = GameObject.Find("LevelCompleteWindow(Clone)");
		Assert.False(window.GetComponent<LevCompleteWindowController>().levelWin);
		Assert.Equal(0, Data.Instance.levelsData.levels[1][2]);
	}

	[Fact]
	public void FailedWindowNamesTheLevelPlayed()
	{
		// Built by hand with no scene: the title uses currentLevel + 1, so index 4 reads "Level
		// 5\nfailed" after one frame.
		GameWorld.Fresh();
		Data.Instance.levelsData.currentLevel = 4;
		GameObject window = new GameObject("LevelFailedWindow");
		tk2dTextMesh title = GameWorld.Child(window, "title").AddComponent<tk2dTextMesh>();
		window.AddComponent<LevFailedWindowController>();
		EngineHost.Frame();
		Assert.Equal("Level 5\nfailed", title.text);
	}

	[Fact]
	public void PauseResumeRestartAndExit()
	{
		UnityEngine.Random.seed = 1;
		LevelScene.Open(1);
		LevelScene.Settle();
		TimeAndClick limit = LevelScene.Gpc.GetComponent<TimeAndClick>();
		// Pausing freezes the time limit, so the remaining time is the same five frames later.
		LevelScene.Press("pauseBtn");
		float paused = limit.time;
		EngineHost.RunFrames(5);

		Assert.Equal(paused, limit.time);
		LevelScene.Press("GamePauseWindow/buttons/resume_button");
		EngineHost.RunFrames(2);
		// Resuming closes the pause window and time drops again within two frames.
		Assert.True(limit.time < paused);
		Assert.Null(GameObject.Find("GamePauseWindow"));
		// With an object named SettingsWindow present, a pause press opens no pause window, and
		// afterwards no SettingsWindow is found either.
		new GameObject("SettingsWindow");
		LevelScene.Press("pauseBtn");
		Assert.Null(GameObject.Find("SettingsWindow"));
		Assert.Null(GameObject.Find("GamePauseWindow"));

		// Restart confirmed through the exit window's close button spends a life, 5 to 4, disables
		// the game controller and has it enabled again within 10 frames.
		LevelScene.Press("pauseBtn");
		LevelScene.Press("GamePauseWindow/buttons/restart_button");
		LevelScene.Press("GameExitWindow/buttons/close_button");
		Assert.Equal(4, Data.Instance.profileData.lives);
		Assert.False(LevelScene.Gpc.enabled);
		Assert.True(EngineHost.RunUntil(delegate { return LevelScene.Gpc.enabled; }, 10));

		// With no lives the same path opens the get-more-lives window, disables the close button
		// and keeps level_new loaded.
		Data.Instance.profileData.lives = 0;
		LevelScene.Press("pauseBtn");
		LevelScene.Press("GamePauseWindow/buttons/restart_button");
		LevelScene.Press("GameExitWindow/buttons/close_button");
		Assert.NotNull(GameObject.Find("GetMoreLiveWindow(Clone)"));
		Assert.False(GameObject.Find("GameExitWindow/buttons/close_button").GetComponent<tk2dButton>().enabled);
		Assert.Equal("level_new", Application.loadedLevelName);

		// The earlier exit window is destroyed before the menu path opens a new one; confirming it
		// loads the map.
		Object.Destroy(GameObject.Find("GameExitWindow"));
		LevelScene.Press("pauseBtn");
		LevelScene.Press("GamePauseWindow/buttons/menu_button");
		LevelScene.Press("GameExitWindow/buttons/close_button");
		Assert.Equal("map", Application.loadedLevelName);
	}

	[Fact]
	public void MissionsCountColourPercentAndGnomes()
	{
		// Index 1 under seed 11 has a colour mission shown as a percent of 20.
		UnityEngine.Random.seed = 11;
		LevelScene.Open(1);
		LevelScene.Settle();
		Assert.Equal("0%", LevelScene.Mission);
		LevelScene.Tap(LevelScene.Group(BlockData.BLOCK_COLOR.GREEN));
		LevelScene.Settle();
		// The removed group size is recovered from the score, since a group of n scores 10 * n *
		// n: score 250 gives n = 5.
		int n = (int)System.Math.Round(System.Math.Sqrt(Data.Instance.levelsData.currentScore / 10.0));
		int credit = GameObject.Find("ManagerMission").GetComponent<MissionCollectBlockInColor>().CalculCountBlock(n);
		// CalculCountBlock turns n into mission credit, and integer division gives the shown
		// percent, e.g. credit 7 is 7 * 100 / 20 = 35%.
		Assert.Equal(credit * 100 / 20 + "%", LevelScene.Mission);

		LevelScene.Open(2);
		LevelScene.Settle();
		Assert.Equal("0/30%", LevelScene.Mission);
		LevelScene.Tap(LevelScene.Group(BlockData.BLOCK_COLOR.UNKNOWN));
		LevelScene.Settle();
		n = (int)System.Math.Round(System.Math.Sqrt(Data.Instance.levelsData.currentScore / 10.0));
		// Index 2 shows the cleared share against a 30% goal: n removed of CountStartBlock,
		// rounded, e.g. 5 of 80 is 6.25 and shows "6/30%".
		Assert.Equal(System.Math.Round(n * 100f / LevelScene.Gpc.CountStartBlock) + "/30%", LevelScene.Mission);

		// Seed 5 on index 3 puts a trapped block at (2, 6); removing the group at (1, 6) next to
		// it lifts the lock and pays PRIZE_UNLOCK_TRAPPED.
		UnityEngine.Random.seed = 5;
		LevelScene.Open(3);
		LevelScene.Settle();
		Assert.Equal("0/3", LevelScene.Mission);
		BaseBlock trapped = LevelScene.Gpc.blocksData[new Position(2, 6)];
		Assert.True(trapped.GetObstacles.GetLockMatch);
		LevelScene.Tap(1, 6);
		LevelScene.Settle();
		Assert.False(trapped.GetObstacles.GetLockMatch);
		Assert.True(Data.Instance.levelsData.currentScore > ProfileData.PRIZE_UNLOCK_TRAPPED);
		// For up to 25 taps, removes the highest matching block below the freed one in its column
		// so it drops, falling back to any group, until the mission reads 1/3.
		for (int i = 0; i < 25 && LevelScene.Mission == "0/3"; i++)
		{
			BaseBlock below = null;
			foreach (BaseBlock block in LevelScene.Gpc.blocksData.Values)
			{
				if (block.Data.X == trapped.Data.X && block.Data.Y < trapped.Data.Y && block.CheckBlockMatch() && (below == null || block.Data.Y > below.Data.Y))
					below = block;
			}
			LevelScene.Tap(below != null ? below : LevelScene.Group(BlockData.BLOCK_COLOR.UNKNOWN));
			LevelScene.Settle();
		}
		Assert.Equal("1/3", LevelScene.Mission);
		Assert.True(Data.Instance.levelsData.currentScore > ProfileData.PRIZE_GNOME_SAVED + ProfileData.PRIZE_UNLOCK_TRAPPED);
		// The saved gnome's walk is on the helper controller: ISForwardGnome is true at first and
		// must turn false within 300 frames.
		HelperMissionCollectGnome walking = HelperMissionCollectGnome.GetController;
		Assert.True(walking.ISForwardGnome);
		Assert.True(EngineHost.RunUntil(delegate { return !walking.ISForwardGnome; }, 300));
	}

	[Fact]
	public void BoostsActOnTheFieldAndACancelReturnsTheCharge()
	{
		// Index 29 from level_001 with two charges each of hammer, bomb and colour dynamite.
		Dictionary<BoostType, BaseBoost> boosts = LevelScene.OpenWithBoosts(29, "level_001", BoostType.Magic_Hammer, BoostType.Bomb, BoostType.Color_Dynamite);
		GameProcessController gpc = LevelScene.Gpc;

		// Counts from the 81-block field: the hammer removes one block (80) and spends a charge,
		// the bomb at (1, 1) nine more (71), the dynamite all 18 yellow blocks (53).
		LevelScene.UseBoost(boosts[BoostType.Magic_Hammer], 4, 4);
		Assert.Equal(80, gpc.blocksData.Count);
		Assert.Equal(1, boosts[BoostType.Magic_Hammer].Count);
		LevelScene.UseBoost(boosts[BoostType.Bomb], 1, 1);
		Assert.Equal(71, gpc.blocksData.Count);
		LevelScene.UseBoost(boosts[BoostType.Color_Dynamite], 7, 1);
		Assert.Equal(71 - 18, gpc.blocksData.Count);
		Assert.DoesNotContain(gpc.blocksData.Values, delegate(BaseBlock block) { return block.Data.color == BlockData.BLOCK_COLOR.YELLOW; });
		// The hammer pressed without a target spends its last charge; cancel gives it back, the
		// count text reads x1 and the game state is Complead.
		LevelScene.UseBoost(boosts[BoostType.Magic_Hammer], -1, -1);
		Assert.Equal(0, boosts[BoostType.Magic_Hammer].Count);
		boosts[BoostType.Magic_Hammer].transform.Find("buttonCancel").GetComponent<tk2dButton>().Press();
		Assert.Equal(1, boosts[BoostType.Magic_Hammer].Count);
		Assert.Equal("x1", boosts[BoostType.Magic_Hammer].transform.Find("count").GetComponent<tk2dTextMesh>().text);
		Assert.Equal(GameProcessController.GameState.Complead, gpc.StateGame);

		// Index 45 from level_002 with key, clipper and magnet; the bomb is not in stock, so no
		// slot maps to it.
		boosts = LevelScene.OpenWithBoosts(45, "level_002", BoostType.Master_key, BoostType.Vine_Clipper, BoostType.Magic_Magnet);
		gpc = LevelScene.Gpc;
		Assert.False(boosts.ContainsKey(BoostType.Bomb));
		BaseBlock locked = gpc.blocksData[new Position(3, 4)];
		BaseBlock grass = gpc.blocksData[new Position(2, 1)];
		Assert.True(locked.GetObstacles.GetLockMatch && grass.GetObstacles.GetLockMatch);
		// Each block's position is saved so the magnet's shuffle shows up as at least one block
		// under a new key.
		Dictionary<BaseBlock, Position> before = new Dictionary<BaseBlock, Position>();
		foreach (KeyValuePair<Position, BaseBlock> cell in gpc.blocksData)
			before.Add(cell.Value, cell.Key);
		LevelScene.UseBoost(boosts[BoostType.Magic_Magnet], -1, -1);
		Assert.Contains(gpc.blocksData, delegate(KeyValuePair<Position, BaseBlock> cell) { return !before[cell.Value].Equals(cell.Key); });
		// Key and clipper are used without a target and must lift both the lock at (3, 4) and the
		// grass at (2, 1).
		LevelScene.UseBoost(boosts[BoostType.Master_key], -1, -1);
		LevelScene.UseBoost(boosts[BoostType.Vine_Clipper], -1, -1);
		Assert.False(locked.GetObstacles.GetLockMatch || grass.GetObstacles.GetLockMatch);

		// On level_003 for index 4 the rocket button stays hidden until the score reaches 500.
		LevelScene.Open(4, "level_003");
		LevelScene.Settle();
		GameObject rocket = GameObject.Find("BoostManager").transform.Find("rocket_boost/btn").gameObject;
		Assert.False(rocket.activeSelf);
		while (Data.Instance.levelsData.currentScore < 500)
		{
			LevelScene.Tap(LevelScene.Group(BlockData.BLOCK_COLOR.UNKNOWN));
			LevelScene.Settle();
		}
		Assert.True(rocket.activeSelf);
		// The rocket is aimed at a column holding a group, on row CurrentLevel; after 80 frames at
		// least that column's count minus 2 blocks are gone and the button is hidden again.
		int column = LevelScene.Group(BlockData.BLOCK_COLOR.UNKNOWN).Data.X;
		int inColumn = LevelScene.Gpc.GetVerticalLine(column).Length;
		int count = LevelScene.Gpc.blocksData.Count;
		LevelScene.UseBoost(rocket.GetComponent<BoostRocket>(), column, LevelScene.Gpc.CurrentLevel);
		EngineHost.RunFrames(80);
		Assert.True(count - LevelScene.Gpc.blocksData.Count >= inColumn - 2);
		Assert.False(rocket.activeSelf);
		Assert.Equal(GameProcessController.GameState.Complead, LevelScene.Gpc.StateGame);
	}

	[Fact]
	public void KeyOpensLocksAndGraniteWhileWallsStay()
	{
		// Seed 2 on index 1 places a wall at (0, 4), granite at (4, 4), a locked block at (5, 4)
		// that cannot move and a key at (4, 7).
		UnityEngine.Random.seed = 2;
		LevelScene.Open(1);
		LevelScene.Settle();
		GameProcessController gpc = LevelScene.Gpc;
		BaseBlock wall = gpc.blocksData[new Position(0, 4)];
		BaseBlock granite = gpc.blocksData[new Position(4, 4)];
		BaseBlock locked = gpc.blocksData[new Position(5, 4)];
		BaseBlock key = gpc.blocksData[new Position(4, 7)];
		Assert.True(locked.GetObstacles.GetLockMatch && !locked.CheckMove());

		// Tapping the key destroys it and the granite and unlocks (5, 4), while the wall stays and
		// CheckDestroy reports it cannot be destroyed.
		LevelScene.Tap(4, 7);
		LevelScene.Settle();

		Assert.True(key == null && granite == null);
		Assert.False(locked.GetObstacles.GetLockMatch);
		Assert.Same(wall, gpc.blocksData[new Position(0, 4)]);
		Assert.False(wall.CheckDestroy());
	}

	[Fact]
	public void IceCracksUnderADropLavaOnEachFallPlanksPerGroupGlassOnTheGroundRunesAlongTheirRow()
	{
		// Ice shows its damage in the background sprite name: a tap at (2, 7), above the ice at
		// (2, 6), moves it from ice_0_0 to ice_1_0.
		UnityEngine.Random.seed = 9;
		LevelScene.Open(1);
		LevelScene.Settle();
		tk2dSprite look = LevelScene.Gpc.blocksData[new Position(2, 6)].GetSprite("background");
		Assert.Equal("ice_0_0", look.spriteName);
		LevelScene.Tap(2, 7);
		LevelScene.Settle();
		Assert.Equal("ice_1_0", look.spriteName);

		// Seed 20: glass at (1, 1) stays after a direct tap; once (1, 0) below it is removed it
		// drops to row 0 and its lock is gone, and the ice, now at row 5, still shows ice_1_1.
		UnityEngine.Random.seed = 20;
		LevelScene.Open(1);
		LevelScene.Settle();
		GameProcessController gpc = LevelScene.Gpc;
		BaseBlock ice = gpc.blocksData[new Position(2, 6)];
		BaseBlock lava = gpc.blocksData[new Position(6, 6)];
		BaseBlock plank = gpc.blocksData[new Position(4, 2)];
		BaseBlock glass = gpc.blocksData[new Position(1, 1)];

		LevelScene.Tap(2, 7);
		LevelScene.Settle();
		Assert.Equal("ice_1_1", ice.GetSprite("background").spriteName);
		LevelScene.Tap(glass);
		LevelScene.Settle();
		Assert.Same(glass, gpc.blocksData[new Position(1, 1)]);
		LevelScene.Tap(1, 0);
		LevelScene.Settle();
		Assert.False(glass.Data.Y != 0 || glass.GetObstacles.GetLockMatch);
		Assert.Equal(5, ice.Data.Y);
		Assert.Equal("ice_1_1", ice.GetSprite("background").spriteName);

		// Lava steps its sprite on one fall and is destroyed on the next, while the plank stays at
		// wooden_planks_1 until the group at (3, 2) beside it is removed.
		LevelScene.Tap(6, 3);
		LevelScene.Settle();
		Assert.Equal("lava_1_2", lava.GetSprite("background").spriteName);
		Assert.Equal("wooden_planks_1", plank.GetSprite("background").spriteName);
		LevelScene.Tap(6, 2);
		LevelScene.Settle();
		Assert.True(lava == null);
		Assert.Equal("wooden_planks_1", plank.GetSprite("background").spriteName);
		LevelScene.Tap(3, 2);
		LevelScene.Settle();
		Assert.True(plank == null);

		UnityEngine.Random.seed = 20;
		LevelScene.Open(2);
		LevelScene.Settle();
		gpc = LevelScene.Gpc;
		// The vertical rune at (6, 3) is drawn at alpha 0.7 and stays after both taps; tapping the
		// middle of the three blocks at (1..3, 3) removes them all, sets its background to alpha 1
		// and gives a score of 40.
		BaseBlock vertical = gpc.blocksData[new Position(6, 3)];
		BaseBlock[] row = { gpc.blocksData[new Position(1, 3)], gpc.blocksData[new Position(2, 3)], gpc.blocksData[new Position(3, 3)] };
		Assert.Equal(0.7f, vertical.GetSprite("background").color.a);
		LevelScene.Tap(vertical);
		LevelScene.Settle();
		tk2dSprite runeLook = row[1].GetSprite("background");
		LevelScene.Tap(row[1]);
		LevelScene.Settle();

		Assert.Same(vertical, gpc.blocksData[new Position(6, 3)]);
		Assert.All(row, delegate(BaseBlock block) { Assert.True(block == null); });
		Assert.Equal(1f, runeLook.color.a);
		Assert.Equal(2 * 10 * 2, Data.Instance.levelsData.currentScore);
	}

	[Fact]
	public void TntClearsItsColourBombItsNeighboursAndNoGeneration2Stays()
	{
		// Seed 4 on index 2: TNT at (7, 8) must remove every visible red plain block, the bomb at
		// (1, 8) itself and its extended neighbours, while the barrier at (4, 5) stays.
		UnityEngine.Random.seed = 4;
		LevelScene.Open(2);
		LevelScene.Settle();
		GameProcessController gpc = LevelScene.Gpc;
		BaseBlock barrier = gpc.blocksData[new Position(4, 5)];
		BaseBlock bomb = gpc.blocksData[new Position(1, 8)];

		List<BaseBlock> reds = new List<BaseBlock>();
		foreach (BaseBlock block in gpc.blocksData.Values)
		{
			if (block.Data.type == BlockData.BLOCK_TYPE.REGULAR && block.Data.color == BlockData.BLOCK_COLOR.RED && gpc.IsPositionVisible(block))
				reds.Add(block);
		}
		LevelScene.Tap(7, 8);
		LevelScene.Settle();
		Assert.NotEmpty(reds);
		Assert.All(reds, delegate(BaseBlock block) { Assert.True(block == null); });
		// Neighbours are taken before the tap, since the bomb is gone afterwards.
		List<BaseBlock> around = new List<BaseBlock>(bomb.GetNeighoringBlockExt());
		LevelScene.Tap(bomb);
		LevelScene.Settle();

		Assert.True(bomb == null);
		Assert.All(around, delegate(BaseBlock block) { Assert.True(block == null); });
		Assert.Same(barrier, gpc.blocksData[new Position(4, 5)]);
	}

	[Fact]
	public void TutorialStepsWaitForTheFlyThenAdvanceOnTaps()
	{
		UnityEngine.Random.seed = 1;
		// The flag must be set before Open so the next Build adds the tutorial object, which only
		// appears after the fly-in settles.
		LevelScene.WithTutorial = true;
		LevelScene.Open(2);
		Data.Instance.tutorial_enabled = true;
		GameObject tutorial = GameObject.Find("TutorialController");
		Assert.Null(tutorial);

		LevelScene.Settle();
		tutorial = GameObject.Find("TutorialController");
		// The first step has no tap cells and goes on after a mouse-up on the tutorial object; the
		// second shows 80 shadow children.
		Assert.Equal("Welcome", tutorial.transform.Find("dialog/text").GetComponent<tk2dTextMesh>().text);
		EngineHost.MouseUp(tutorial);
		EngineHost.Frame();
		Assert.Equal("Tap a group", tutorial.transform.Find("dialog/text").GetComponent<tk2dTextMesh>().text);
		Assert.Equal(80, tutorial.transform.Find("shadow").childCount);

		// Tapping a group ends the last step: the tutorial object is destroyed and isActive is
		// false.
		LevelScene.Tap(LevelScene.Group(BlockData.BLOCK_COLOR.UNKNOWN));
		EngineHost.Frame();
		Assert.True(tutorial == null);
		Assert.False(TutorialController.isActive);
	}
}

/// <summary>
/// The "level_new" scene and the prefabs the level code loads, built as the engine would hold
/// them: only the objects, children, components and fields the code looks up.
/// </summary>
static class LevelScene
{
	public static GameProcessController Gpc
	{
		// Looked up by name on each access, so after a reload it returns the new scene's
		// controller.
		get { return GameObject.Find("GameField").GetComponent<GameProcessController>(); }
	}

	public static int Moves
	{
		// int.Parse throws if the value text is empty or not a number.
		get { return int.Parse(GameObject.Find("_Interface/interface_top/time_or_steps/value").GetComponent<MySpriteFont>().text); }
	}

	/// <summary>The next scene built holds the tutorial object, with steps for level 3.</summary>
	public static bool WithTutorial;

	/// <summary>Fresh world, then the level (zero-based index) loaded as the level-info window does.</summary>
	public static void Open(int level)
	{
		Open(level, null);
	}

	/// <summary>As Open(level), with a copy of a stored level file (or the level text given) saved as that level's downloaded update.</summary>
	public static void Open(int level, string updateFrom)
	{
		// GameWorld.Fresh runs first, then BaseBlock's static prefab references are cleared before
		// this world's prefabs are registered.
		GameWorld.Fresh();
		BaseBlock.ButtonPrefab = null;
		BaseBlock.SpriteLoadedPrefab = null;
		Data.Instance.levelsData.currentLevel = level;
		Data.Instance.profileData.lives = 5;
		FirstFlyCameraController.ResetParameters();
		if (updateFrom != null)
		{
			// The file name is one-based with three digits: index 5 becomes level_006.xml under
			// persistentDataPath/levels.
			string folder = System.IO.Path.Combine(Application.persistentDataPath, "levels");
			System.IO.Directory.CreateDirectory(folder);
			string file = System.IO.Path.Combine(folder, string.Format("level_{0:000}.xml", level + 1));
			// A value starting with '<' is written as the level text; anything else names a file
			// under Resources/levels next to the test binaries, and File.Copy here throws if the
			// target file already exists.
			if (updateFrom.StartsWith("<"))
				System.IO.File.WriteAllText(file, updateFrom);
			else
				System.IO.File.Copy(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "levels", updateFrom + ".xml"), file);
		}
		// Prefabs are registered before the scene loads; map gets no builder, so loading it yields
		// an empty scene, and one frame runs the scene's start-up.
		Prefabs();
		EngineHost.RegisterScene("map", null);
		EngineHost.RegisterScene("level_new", Build);
		EngineHost.LoadScene("level_new");
		EngineHost.Frame();
	}

	public static string Mission
	{
		get { return GameObject.Find("_Interface/interface_top/mission_title").GetComponent<MySpriteFont>().text; }
	}

	/// <summary>A visible plain block of that colour (any colour for UNKNOWN) that has a partner.</summary>
	public static BaseBlock Group(BlockData.BLOCK_COLOR color)
	{
		// Returns the first match in the dictionary's enumeration order, or null when nothing
		// matches; blocks whose Multiplier is above 1 are skipped.
		GameProcessController gpc = Gpc;
		foreach (BaseBlock block in gpc.blocksData.Values)
		{
			if (block != null && gpc.IsPositionVisible(block) && block.Data.type == BlockData.BLOCK_TYPE.REGULAR && block.Data.Multiplier <= 1
				&& (color == BlockData.BLOCK_COLOR.UNKNOWN || block.Data.color == color) && block.CheckBlockMatch())
				return block;
		}
		return null;
	}

	public static void Tap(BaseBlock block)
	{
		Tap(block.Data.X, block.Data.Y);
	}

	/// <summary>The next scene built holds the level's five boost slots under the boost initializer.</summary>
	static bool withBoosts;

	/// <summary>
	/// Opens the level (as Open) with the boost slots, after the map's start-up has named the deals
	/// rows (InitBoostTypes) and two charges of each type given are in stock; returns the slots' boosts.
	/// </summary>
	public static Dictionary<BoostType, BaseBoost> OpenWithBoosts(int level, string updateFrom, params BoostType[] stock)
	{
		// Deal rows are named first, stock replaced with two charges per requested type, and the
		// flag set just before Open so the next Build adds the slots; Settle runs the fly-in
		// before the slots are read.
		ShopScene.NameDeals();
		Data.Instance.levelsData.boost.Clear();
		foreach (BoostType type in stock)
			Data.Instance.levelsData.boost.Add(new LevelsData.Boost_Data(type, 2));
		withBoosts = true;
		Open(level, updateFrom);
		Settle();
		Dictionary<BoostType, BaseBoost> boosts = new Dictionary<BoostType, BaseBoost>();
		// Dictionary.Add throws if two slots report the same boost type.
		foreach (tk2dButton slot in GameObject.Find("BoostManager").GetComponent<BoostInitializer>().boosts)
			boosts.Add(slot.GetComponent<BaseBoost>().GetBoostType, slot.GetComponent<BaseBoost>());
		return boosts;
	}

	/// <summary>Presses the boost's button, then taps the block at (x, y) unless x is -1.</summary>
	public static void UseBoost(BaseBoost boost, int x, int y)
	{
		// x of -1 means the boost acts with no target block; Settle then waits for its effect to
		// finish.
		boost.GetButton().Press();
		if (x != -1)
			Tap(x, y);
		Settle();
	}

	/// <summary>Presses the button of the block at (x, y), as a player's tap does.</summary>
	public static void Tap(int x, int y)
	{
		// The indexer throws KeyNotFoundException when no block is stored at (x, y); the press
		// goes through the block's child named Button.
		Gpc.blocksData[new Position(x, y)].transform.Find("Button").GetComponent<tk2dButton>().Press();
	}

	/// <summary>Taps a visible group after each settle until the named object shows up; returns it.</summary>
	public static GameObject PlayUntil(string name)
	{
		// Up to 40 rounds: settle, then tap the first visible matching plain block from a copy of
		// the values; a round with no group taps nothing.
		for (int i = 0; i < 40 && GameObject.Find(name) == null; i++)
		{
			Settle();
			GameProcessController gpc = Gpc;
			foreach (BaseBlock block in new List<BaseBlock>(gpc.blocksData.Values))
			{
				if (block != null && gpc.IsPositionVisible(block) && block.Data.type == BlockData.BLOCK_TYPE.REGULAR && block.CheckBlockMatch())
				{
					Tap(block.Data.X, block.Data.Y);
					break;
				}
			}
		}
		// A final wait of up to 100 frames covers a window that opens late; null is returned if it
		// never appears.
		EngineHost.RunUntil(delegate { return GameObject.Find(name) != null; }, 100);
		return GameObject.Find(name);
	}

	/// <summary>Presses the button at that path, then runs a frame.</summary>
	public static void Press(string path)
	{
		// GameObject.Find only finds active objects, so the path must name one that is shown.
		GameObject.Find(path).GetComponent<tk2dButton>().Press();
		EngineHost.Frame();
	}

	/// <summary>Runs frames until the field has stopped moving.</summary>
	public static void Settle()
	{
		// The controller is captured before the first frame; a wait of up to 300 frames for both
		// Complead states is followed by three more frames. RunUntil's result is ignored, so a
		// field that never settles shows only in later assertions.
		GameProcessController gpc = Gpc;
		EngineHost.Frame();
		EngineHost.RunUntil(delegate { return gpc.StateGame == GameProcessController.GameState.Complead && gpc.GetComponent<MovementController>().Status == MovementController.StatusMove.Complead; }, 300);
		EngineHost.RunFrames(3);
	}

	static void Build()
	{
		// The load, fly-in and game controllers start disabled; the tests expect the fly-in and
		// then the game controller to be switched on in turn after the scene loads.
		new GameObject("EventController").AddComponent<EventController>();
		GameObject main = new GameObject("Main Camera");
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		GameObject fieldCamera = new GameObject("GameFieldCamera");
		fieldCamera.AddComponent<Camera>();
		fieldCamera.AddComponent<FixGameFieldCameraView>();

		GameObject field = new GameObject("GameField");
		field.AddComponent<StateProcessController>();
		field.AddComponent<LoadAndSetupLevelController>().enabled = false;
		field.AddComponent<FirstFlyCameraController>().enabled = false;
		field.AddComponent<GameProcessController>().enabled = false;
		field.AddComponent<MovementController>();
		field.AddComponent<GameCameraController>();
		field.AddComponent<PlayerInput>();
		field.AddComponent<TimeAndClick>();
		field.AddComponent<ReffilingGame>();

		new GameObject("ManagerMission").AddComponent<ManagerMission>();
		new GameObject("GnomeCollect").AddComponent<HelperMissionCollectGnome>();

		GameObject ui = new GameObject("_Interface");
		// The HUD paths match those read by Moves, Mission and the HUD fact; the clip rect starts
		// 1 wide, the same scale the score fact compares with 810 / 1500.
		GameObject top = GameWorld.Child(ui, "interface_top");
		for (int i = 1; i <= 3; i++)
			GameWorld.Child(top, "score_stage" + i).AddComponent<tk2dSprite>();
		GameWorld.Child(top, "score_progress").AddComponent<tk2dClippedSprite>().ClipRect = new Rect(0, 0, 1, 1);
		GameWorld.Child(top, "levelScore").AddComponent<MySpriteFont>();
		GameWorld.Child(top, "mission_title").AddComponent<MySpriteFont>();
		GameWorld.Child(top, "icon_mission").AddComponent<tk2dSprite>();
		GameObject tile = GameWorld.Child(top, "time_or_steps");
		GameWorld.Child(tile, "title").AddComponent<tk2dSprite>();
		GameWorld.Child(tile, "value").AddComponent<MySpriteFont>();
		GameWorld.Child(top, "pauseBtn").AddComponent<tk2dButton>();
		ui.AddComponent<GameInterfaceController2>();

		GameObject rows = new GameObject("rowsBelow");
		rows.AddComponent<tk2dTextMesh>();
		rows.AddComponent<RowsBelowController>();
		new GameObject("rowsBelowPanel").AddComponent<tk2dSprite>();

		if (WithTutorial)
		{
			// Cleared as soon as it is read, so only one scene gets the tutorial; its steps are
			// keyed to level "3", the one-based number of index 2.
			WithTutorial = false;
			GameObject tutorial = new GameObject("TutorialController");
			GameWorld.Child(GameWorld.Child(tutorial, "dialog"), "text").AddComponent<tk2dTextMesh>();
			GameWorld.Child(tutorial, "fade").AddComponent<tk2dSprite>();
			GameWorld.Child(tutorial, "shadow");
			tutorial.AddComponent<BoxCollider>();
			TutorialController steps = tutorial.AddComponent<TutorialController>();
			steps.shadow = EngineHost.CreatePrefab("Prefabs/tutorial/shadow");
			TutorialController.LevelTutorial first = new TutorialController.LevelTutorial();
			first.level = "3";
			TutorialController.TutorialStep welcome = new TutorialController.TutorialStep();
			welcome.text = "Welcome";
			welcome.tapCells = new Vector2[0];
			first.steps.Add(welcome);
			TutorialController.TutorialStep tap = new TutorialController.TutorialStep();
			tap.text = "Tap a group";
			// The second step marks cell (0, 0) for tapping, while the first has no tap cells.
			tap.tapCells = new Vector2[] { new Vector2(0, 0) };
			first.steps.Add(tap);
			steps.levelTutorials = new List<TutorialController.LevelTutorial>();
			steps.levelTutorials.Add(first);
		}

		GameObject boosts = new GameObject("BoostManager");
		// The rocket button is always built; the five slots only when withBoosts was set, each
		// with a sprite, a count text, a cancel button with a renderer, and its own button held by
		// BoostInitializer.
		GameWorld.Child(GameWorld.Child(boosts, "rocket_boost"), "btn").AddComponent<tk2dButton>();
		BoostManager manager = boosts.AddComponent<BoostManager>();
		if (withBoosts)
		{
			withBoosts = false;
			BoostInitializer slots = boosts.AddComponent<BoostInitializer>();
			slots.boostManager = manager;
			slots.boosts = new tk2dButton[5];
			for (int i = 0; i < slots.boosts.Length; i++)
			{
				GameObject slot = GameWorld.Child(boosts, "boost" + (i + 1));
				slot.AddComponent<tk2dSprite>();
				GameWorld.Child(slot, "count").AddComponent<tk2dTextMesh>();
				GameObject cancel = GameWorld.Child(slot, "buttonCancel");
				cancel.AddComponent<Renderer>();
				cancel.AddComponent<tk2dButton>();
				slots.boosts[i] = slot.AddComponent<tk2dButton>();
			}
		}
	}

	static void Prefabs()
	{
		// Registers each prefab path the level code instantiates, with only the children and
		// components its controllers look up.
		EngineHost.CreatePrefab("Prefabs/gameplay2/button").AddComponent<tk2dButton>();
		EngineHost.CreatePrefab("Prefabs/gameplay2/sprite").AddComponent<tk2dSprite>();
		EngineHost.CreatePrefab("Prefabs/fonts/number").AddComponent<tk2dSprite>();
		GameObject score = EngineHost.CreatePrefab("Prefabs/gameplay2/ScoreViewerPrefab");
		score.AddComponent<tk2dTextMesh>();
		score.AddComponent<ScoreViewer>();

		GameObject complete = EngineHost.CreatePrefab("Prefabs/interface_elements/LevelCompleteWindow");
		// Path creates nested children such as stars/star1 as needed.
		foreach (string name in new string[] { "title_win", "image", "high_score", "image_rewards", "stars/star1", "stars/star2", "stars/star3" })
			Path(complete, name).AddComponent<tk2dSprite>();
		foreach (string name in new string[] { "button_close", "button_next", "button_replay" })
		{
			GameObject button = Path(complete, name);
			button.AddComponent<tk2dSprite>();
			button.AddComponent<tk2dButton>();
			button.AddComponent<BoxCollider>();
		}
		Path(complete, "score").AddComponent<tk2dTextMesh>();
		complete.AddComponent<LevCompleteWindowController>();

		GameObject offer = EngineHost.CreatePrefab("Prefabs/interface_elements/OutOfTimeWindow");
		Path(offer, "close_button").AddComponent<tk2dButton>();
		Path(offer, "buy_more_time").AddComponent<tk2dButton>();
		Path(offer, "timer").AddComponent<tk2dAnimatedSprite>();
		offer.AddComponent<EventDispatcher>();
		offer.AddComponent<OutOfTimeStepsWindowController>();

		GameObject pause = EngineHost.CreatePrefab("Prefabs/interface_elements/GamePauseWindow");
		foreach (string name in new string[] { "resume_button", "restart_button", "menu_button" })
			Path(pause, "buttons/" + name).AddComponent<tk2dButton>();
		pause.AddComponent<GamePauseController>();
		GameObject exit = EngineHost.CreatePrefab("Prefabs/interface_elements/GameExitWindow");
		Path(exit, "buttons/exit_button").AddComponent<tk2dButton>();
		Path(exit, "buttons/close_button").AddComponent<tk2dButton>();
		// close_button gets a sprite as well as a button, added to the same object because Path
		// reuses existing children.
		Path(exit, "buttons/close_button").AddComponent<tk2dSprite>();
		exit.AddComponent<GameExitController>();
		GameObject lives = EngineHost.CreatePrefab("Prefabs/interface_elements/GetMoreLiveWindow");
		Path(lives, "closeButton").AddComponent<tk2dButton>();
		Path(lives, "buy_button").AddComponent<tk2dButton>();
		Path(lives, "last_lives_text").AddComponent<tk2dTextMesh>();
		lives.AddComponent<GetMoreLiveWindowController>();
		EngineHost.CreatePrefab("Prefabs/gameplay2/Effect/CFX_Hit_B RED");
	}

	/// <summary>The object at a slash path under root, made as needed.</summary>
	static GameObject Path(GameObject root, string path)
	{
		// Each step reuses a child of that name if one exists, so calling Path twice with one path
		// adds components to a single object.
		foreach (string part in path.Split('/'))
		{
			Transform child = root.transform.Find(part);
			root = child != null ? child.gameObject : GameWorld.Child(root, part);
		}
		return root;
	}
}
