/*
 * Drives the in-level top bar. It shows the level number, score, star progress, the moves or time
 * counter and the mission icon, and it ends the level. OnEnable registers the event handlers once
 * and resets the level's score and statistics; after that the game reaches it only through
 * EventManager events and the pause button. Score events add to the shared Data.Instance score,
 * and UpdateInfo then redraws the star markers and progress bar, which needs Setup to have
 * supplied the level controller first. When time or moves run out, a window opens whose buy choice
 * extends the level by event; the mission-complete event saves the best stars and score and opens
 * the result window.
 */
using UnityEngine;
using System.Collections;
using Core.Helpers;
using Assets.Scripts;

public class GameInterfaceController2 : MonoBehaviour
{

    /// <summary>
    /// Level controller that UpdateInterface reads the move and time limits from.
    /// </summary>
    [SerializeField]
    private GameProcessController gpc;

    private GameObject goCurScore;
    /// <summary>
    /// Set by the pause button handler: true after the pause window opens, false after the settings
    /// window is closed.
    /// </summary>
    private bool pauseNow;
    /// <summary>
    /// Lets UpdateInfo place the star markers along the bar only on its first run.
    /// </summary>
    private bool scoreStageSetuped;
    /// <summary>
    /// Same controller as gpc, set by Setup; UpdateInfo does nothing while this is null.
    /// </summary>
    private GameProcessController GPC;
	/// <summary>
	/// Guards OnEnable so listeners are registered and the score is reset only on the first enable,
	/// not on every re-enable.
	/// </summary>
	private bool setup;
	private bool win = false;
	/// <summary>
	/// Records which limit ran out: true when the out-of-moves path opened the window, false for
	/// time. The buy handler uses it to choose between adding moves and adding seconds.
	/// </summary>
	private bool click_dialog = false;

    /// <summary>
    /// Stores the controller in both fields and draws the score and stars at once, because
    /// UpdateInfo is skipped until GPC is set.
    /// </summary>
    public void Setup(GameProcessController gpc)
    {
        GPC = gpc;
        this.gpc = gpc;
        UpdateInfo();
    }

	/// <summary>
	/// Handler for CompleadGameRM. The payload must be a ResponseMission, and its Complead flag
	/// decides whether the result window shows a win or a loss.
	/// </summary>
	void EndGame(object obj)
	{
		ResponseMission res = obj as ResponseMission;
		ShowDialogEnd(res.Complead);
	}
	
	/// <summary>
	/// In each level entry, index 1 is compared with the score, index 2 with the star count, and
	/// index 3 is set to 1 on a new best score. The star count here is the number of star flags
	/// latched during play.
	/// </summary>
	void ShowDialogEnd(bool status)
	{
		Object dialog_window = Resources.Load("Prefabs/interface_elements/LevelCompleteWindow");

		int old_star = Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][2];
			
		int star = 0;
			
		if (star_1_open) star++;
			
		if (star_2_open) star++;
			
		if (star_3_open) star++;

		// Stars are stored only on a win and only when higher than the saved count. For example,
		// saved 2 and earned 3 stores 3, while saved 3 and earned 1 keeps 3.
		if (star > old_star && status) 
			Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][2] = star;
		
		// This is computed on a loss too and passed to the window either way; the stored best
		// score and the local Save change only on a win.
		bool set_new_score = Data.Instance.levelsData.currentScore > Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][1];

		if (status)
		{
			if (set_new_score)
			{
				Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][1] = Data.Instance.levelsData.currentScore;
				Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][3] = 1;
			}
			
			Data.Instance.Save();
		}

		// These flags are raised on wins and losses alike, unlike the local Save above.
		Data.Instance.saveNowToServer = true;
		Data.Instance.saveProgressToServer = true;
			
		// If the prefab fails to load, progress is still saved but no window appears.
		if (dialog_window != null)
		{
			GameObject window = Instantiate(dialog_window) as GameObject;
			LevCompleteWindowController window_controller = window.GetComponent<LevCompleteWindowController>();
			window_controller.score = Data.Instance.levelsData.currentScore;
			window_controller.star = star;
			window_controller.levelWin = status;
			window_controller.highScoreFlag = set_new_score;
		}
	}

	/// <summary>
	/// Handler for OutTime. If the mission is already complete, the match simply ends; otherwise a
	/// warning plays and the window opens in time mode.
	/// </summary>
	void OutTimeGame(object obj)
	{
		if(CheckCompleadGame())
		{
			OnEvent_OutOfTimeCloseWindow(this.gameObject);
			return;
		}

		GameAudio.Play("TimeWarning");
		click_dialog = false;
		GameObject waiting_window = Instantiate(Resources.Load("Prefabs/interface_elements/OutOfTimeWindow")) as GameObject;
		// Registers this object as a listener on the window's dispatcher so the window can reach
		// its handlers.
		if(waiting_window != null)
			waiting_window.GetComponent<EventDispatcher>().AddListener(this.gameObject);
	}
	
	void OutClickGame(object obj)
	{
		StartCoroutine("OnClickInCoroutine");
	}
	/// <summary>
	/// Out-of-moves path. Player input is switched off first, then the completion check runs after
	/// one second of scaled game time, so a mission finished by the last move ends the match
	/// instead of opening the window.
	/// </summary>
	IEnumerator OnClickInCoroutine()
	{		
		if ( this.gpc!=null ) {
			this.gpc.gameObject.GetComponent<PlayerInput>().enabled = false;
		}
		yield return new WaitForSeconds(1);
		
		if(CheckCompleadGame())
		{
			OnEvent_OutOfTimeCloseWindow(this.gameObject);
			yield break;
		}

		
		click_dialog = true;
		GameObject waiting_window = Instantiate(Resources.Load("Prefabs/interface_elements/OutOfTimeWindow")) as GameObject;
		if(waiting_window != null)
			waiting_window.GetComponent<EventDispatcher>().AddListener(this.gameObject);
	}
	
	/// <summary>
	/// Returns the status from the mission manager, found by object name. It returns false when no
	/// ManagerMission object exists, so the out-of-limit window is shown.
	/// </summary>
	bool CheckCompleadGame()
	{
		GameObject missionObj = GameObject.Find("ManagerMission");
		if(missionObj != null)
			return missionObj.GetComponent<ManagerMission>().GetStatusGame();
		return false;
	}

	/// <summary>
	/// Buy choice. It resets the purchase statistics, then starts either extra moves or 15 more
	/// seconds by event, depending on click_dialog. It records that amount and sends statistics
	/// when that component is present. Count5ExtraMovesUsed is incremented for time purchases as
	/// well.
	/// </summary>
	void OnEvent_OutOfTimeBuy(GameObject sender)
	{	
		IAPStatistics.Reset();

		if(click_dialog)
		{
			EventManager.CreateEvent("StartClickLimit", ProfileData.ADDITIONAL_MOVES_COUNT);
			IAPStatistics.buyMoves = ProfileData.ADDITIONAL_MOVES_COUNT;
		}
		else
		{
			EventManager.CreateEvent("StartTimerLimit", 15.0f);
			IAPStatistics.buyTime = 15;

		}

		if ( GetComponent<IAPStatisticController>() != null) {
			GetComponent<IAPStatisticController>().SetupParamsAndSend();
		}
		GameStatistics.Count5ExtraMovesUsed++;
	}
	/// <summary>
	/// Both the close choice and the already-complete shortcut end the match through OnEndMatch
	/// with no payload.
	/// </summary>
	void OnEvent_OutOfTimeCloseWindow(GameObject sender)
	{
		EventManager.CreateEvent("OnEndMatch", null);
	}

    void OnEnable()
    {
        if (!setup)
        {
			EventManager.ListenEvent("CompleadGameRM", EndGame);
            LoadActualBack();
            // Shows the level number counting from one, so currentLevel 0 displays 1.
            GameObjectHelper.SetText(GameObject.Find("levelTitle/level_numbers"), (Data.Instance.levelsData.currentLevel+1).ToString());

            bool firstVersion = Mathf.Abs(((float)Screen.height / (float)Screen.width) - 1.3333f) < 0.1f;

            GameObject topPanel = GameObject.Find("_Interface/interface_top");
            if (topPanel != null)
            {
                Vector3 curPos = topPanel.transform.position;
                // Scales the top panel's height by the stored aspect factor; for example, y 4 with
                // a factor of 1.1 becomes 4.4.
                curPos.y = curPos.y * Data.Instance.aspect_ratio_diff;
                topPanel.transform.position = curPos;
            }

            GameObject pauseBtn = GameObject.Find("pauseBtn");
            if (pauseBtn != null)
            {
                // Pause button presses go to OnEventButtonPressed, which checks the button name.
                pauseBtn.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;
            }

            GameObjectHelper.SetText(GameObject.Find("_Interface/interface_top/level_number"), "Level " + (Data.Instance.levelsData.currentLevel+1));

            goCurScore = GameObject.Find("_Interface/interface_top/current_score");

			EventManager.ListenEvent("CompleadMatchCounter", AddScore);

            // Starts the shared level score at zero; AddScore adds to this value.
            Data.Instance.levelsData.currentScore = 0;

			EventManager.ListenEvent("InitMission", InitMission);
			EventManager.ListenEvent("ChangeMissionStatus", ChangeMissionState);
			
			EventManager.ListenEvent("OnChangeTime", ChangeTime);
			EventManager.ListenEvent("OnChangeClick", ChaneClick);
			
			EventManager.ListenEvent("UpdateInterface", UpdateInterface);
			
			EventManager.ListenEvent("OutTime", OutTimeGame);
			EventManager.ListenEvent("OutClick", OutClickGame);
			
			Data.Instance.levelsData.ResetForLevel();
			GameStatistics.Reset();
			setup = true;
        }
    }

	void UpdateInterface()
	{
		UpdateInterface(null);
	}

	/// <summary>
	/// The payload overrides one default: a float replaces the time and an int replaces the moves.
	/// Moves are shown when nonzero, then time, otherwise the tile is blanked. For example, a float
	/// 75 with a moves limit of 0 shows Time and the formatted 75 seconds; with a moves limit of 20
	/// it still shows Moves 20.
	/// </summary>
	void UpdateInterface(object obj)
	{
		int click = gpc.lvlSettings.Click;
		float time = gpc.lvlSettings.Timer;

		if (obj != null && obj is float)
			time = (float)obj;
		else if (obj != null && obj is int)
			click = (int)obj;

		if(click != 0)
		{
			ChangeTile("Moves", click.ToString());
		}
		else if(time != 0)
		{
			// The time is truncated to whole seconds before formatting.
			string time_str  = Core.Format.Converter.SecondsToTimeString((int)time);
			ChangeTile("Time", time_str);
		}
		else
		{
			ChangeTile("", "");
		}
	}
	
	void DisableClickAndTime(object obj)
	{
		UpdateInterface();
	}
	
	void ChangeTime(object obj)
	{
		UpdateInterface(obj);
	}
	
	/// <summary>
	/// Each OnChangeClick event counts as one move taken. The payload must be a boxed int holding
	/// the move count to show.
	/// </summary>
	void ChaneClick(object obj)
	{
		int tempClick = (int)obj;
		GameStatistics.NumberMovesTaken++;
		UpdateInterface(tempClick);
	}
	
	/// <summary>
	/// Found and cached on the first ChangeTile call.
	/// </summary>
	Transform tile_title = null;
	MySpriteFont tile_value = null;
	/// <summary>
	/// The title sprite, its visibility, the 20-unit left shift and the centred value text are set
	/// only when the parts are first found. The mode of the first call therefore fixes the layout,
	/// and later calls change only the value text.
	/// </summary>
	void ChangeTile(string mode, string value)
	{
		bool moves = mode.ToLower() == "moves";

		if(tile_title == null)
		{
			tile_title = transform.Find("interface_top/time_or_steps/title");
			if(tile_title != null)
			{
				tile_title.GetComponent<tk2dSprite>().SetSprite(moves ? "moves" : "time");
				tile_title.renderer.enabled = moves;
				if(!moves) tile_title.parent.Translate(-20,0,0);
			}
		}
		if(tile_value == null)
		{
			Transform temp = transform.Find("interface_top/time_or_steps/value");
			if(temp != null)
			{
				tile_value = temp.GetComponent<MySpriteFont>();
				if(tile_value != null && !moves)
					tile_value.alignToCenter = true;
			}
		}

		if(tile_value != null)	tile_value.text = value;

	}
		
	MySpriteFont score_tile = null;
	/// <summary>
	/// Handler for CompleadMatchCounter. It adds the int payload to the shared score (1200 plus 150
	/// gives 1350), writes the total to the cached levelScore text and refreshes the stars and
	/// progress bar.
	/// </summary>
	void AddScore(object obj)
	{
		if(score_tile == null)
		{
			Transform temp = transform.Find("interface_top/levelScore");
			if(temp != null)
			{
				score_tile = temp.GetComponent<MySpriteFont>();
			}
		}

		int score = (int)obj;

		Data.Instance.levelsData.currentScore += score;

		if(score_tile != null)
		{
			score_tile.text = THHelper.NumberToNumberAndZpt(Data.Instance.levelsData.currentScore.ToString());
		}
		UpdateInfo();
	}
	
	/// <summary>
	/// Maps four mission types to icon sprites; InitMission hides the icon for a type not listed.
	/// </summary>
	private System.Collections.Generic.Dictionary<BaseMission.MissionType, string> sprite_mission = new System.Collections.Generic.Dictionary<BaseMission.MissionType, string>()
	{
		{ BaseMission.MissionType.CollectGnome , "icon_info_bg_gnome" },
		{ BaseMission.MissionType.CollectBlockInColor , "icon_info_bg_collect_block_in_color" },
		{ BaseMission.MissionType.CollectPercentBlock , "icon_info_bg_percent" },
		{ BaseMission.MissionType.CollectPoint , "icon_info_bg_point" }
	};
	

	/// <summary>
	/// Found in InitMission; ChangeMissionState shows nothing until then.
	/// </summary>
	MySpriteFont mission_text = null;

	void InitMission(object obj)
	{
		// The payload arrives as a boxed int and is converted to the mission type.
		BaseMission.MissionType type = (BaseMission.MissionType)(int)obj;

		bool success = sprite_mission.ContainsKey(type);

		string sprite_name = string.Empty;

		Transform temp = transform.Find("interface_top/mission_title");
		if(temp != null)
			mission_text = temp.GetComponent<MySpriteFont>();

		if(success)
			sprite_name = sprite_mission[type];
		
		temp = transform.Find("interface_top/icon_mission");
		if(temp != null)
		{
			if(success)
				temp.GetComponent<tk2dSprite>().SetSprite(sprite_name);
			else
				temp.gameObject.SetActive(false);
			
		}
	}

	void ChangeMissionState(object obj)
	{
		string val = (string)obj;
		if(mission_text != null)
			mission_text.text = val;
	}

    /// <summary>
    /// Replaces the camera's child named back with the background chosen for the current level.
    /// Nothing changes if no name comes back or the texture fails to load.
    /// </summary>
    void LoadActualBack()
    {
        string name = THHelper.FindActualBack(Data.Instance.levelsData.currentLevel);

        if (name != string.Empty)
        {
            Texture2D back_texture = THHelper.LoadTexture(name, name, true);

            if (back_texture != null)
            {
                Vector3 last_pos = new Vector3(0,0,0);

				// The new background keeps the old one's local position, or sits at the camera
				// origin when there was none.
				Transform old_back = Camera.main.transform.FindChild("back");

				if(old_back != null)
				{
					last_pos = old_back.transform.localPosition;
					// Removed immediately rather than at the end of the frame, so only the new
					// object carries the name back.
					DestroyImmediate(old_back.gameObject);
				}

                // The sprite is built for an explicit 480 by 960 collection size and pivoted at
                // the texture centre.
                tk2dSpriteCollectionSize sprite_size = tk2dSpriteCollectionSize.Explicit(480, 960);
                Rect texure_rect = new Rect(0, 0, back_texture.width, back_texture.height);
                Vector2 sprite_center = new Vector2(texure_rect.width / 2, texure_rect.height / 2);

                GameObject go = tk2dSprite.CreateFromTexture(back_texture, sprite_size, texure_rect, sprite_center);
                go.name = "back";
                go.transform.parent = Camera.main.transform;
				go.transform.localPosition = last_pos;
            }

        }
    }

    Transform root_btn = null;

    /// <summary>
    /// Adds a press handler to a child of root_btn found by name; a null name or handler adds
    /// nothing.
    /// </summary>
    void AddEventPressed(string obj_name, tk2dButton.ButtonHandlerDelegate ev)
    {
        if (obj_name == null || ev == null)
            return;

        Transform panel = root_btn.Find(obj_name);
        if (panel != null)
        {
            panel.GetComponent<tk2dButton>().ButtonPressedEvent += ev;
        }
    }

	/// <summary>
	/// Latched once reached, so each star sound plays once per level; ShowDialogEnd counts these
	/// flags.
	/// </summary>
	bool star_1_open = false;
	bool star_2_open = false;
	bool star_3_open = false;

    public void UpdateInfo()
    {
        if (GPC == null)
            return;

        GameObjectHelper.SetText(GameObject.Find("text_score"), Data.Instance.levelsData.currentScore.ToString());

        if (!scoreStageSetuped)
        {
            scoreStageSetuped = true;
            if (Data.Instance.levelsData.scoreForStars[2] == 0) { Data.Instance.levelsData.scoreForStars[2] = 1; }
            // Marker positions are fractions of the three-star score. With Stars 1000, 2000 and
            // 4000, p1 is 0.25, giving x 169.25, and p2 is 0.5, giving x 208.5. The third marker
            // stays where it is.
            float p1 = (float)GPC.lvlSettings.Stars[0] / (float)GPC.lvlSettings.Stars[2];
            float p2 = (float)GPC.lvlSettings.Stars[1] / (float)GPC.lvlSettings.Stars[2];

            Vector3 scorestar1 = transform.FindChild("interface_top/score_stage1").transform.localPosition;
            scorestar1.x = 130 + 157 * p1;
            transform.FindChild("interface_top/score_stage1").transform.localPosition = scorestar1;

            Vector3 scorestar2 = transform.FindChild("interface_top/score_stage2").transform.localPosition;
            scorestar2.x = 130 + 157 * p2;
            transform.FindChild("interface_top/score_stage2").transform.localPosition = scorestar2;

        }
        // A star turns on when the score reaches its threshold, inclusive.
        bool open1_star = Data.Instance.levelsData.currentScore >= GPC.lvlSettings.Stars[0];
        bool open2_star = Data.Instance.levelsData.currentScore >= GPC.lvlSettings.Stars[1];
        bool open3_star = Data.Instance.levelsData.currentScore >= GPC.lvlSettings.Stars[2];

		if(!star_1_open && open1_star)
		{
			star_1_open = true;
			GameAudio.Play("OneStar");
		}
		
		if(!star_2_open && open2_star)
		{
			star_2_open = true;
			GameAudio.Play("TwoStar");
		}
		
		if(!star_3_open && open3_star)
		{
			star_3_open = true;
			GameAudio.Play("ThreeStar");
		}
		
        // The sprites follow the current score on every call, while the flags above only latch.
        transform.FindChild("interface_top/score_stage1").GetComponent<tk2dSprite>().SetSprite(open1_star ? "icon_info_bg_star_filled" : "icon_info_bg_star_empty");
        transform.FindChild("interface_top/score_stage2").GetComponent<tk2dSprite>().SetSprite(open2_star ? "icon_info_bg_star_filled" : "icon_info_bg_star_empty");
        transform.FindChild("interface_top/score_stage3").GetComponent<tk2dSprite>().SetSprite(open3_star ? "icon_info_bg_star_filled" : "icon_info_bg_star_empty");

        Transform score_progress = transform.FindChild("interface_top/score_progress");

        if (score_progress != null && score_progress.gameObject.activeSelf && score_progress.GetComponent<tk2dClippedSprite>() != null)
        {
            float fullWidthSprite = score_progress.GetComponent<tk2dClippedSprite>().ClipRect.width;

            // Progress is the score divided by the three-star score, capped at 1. The clip rect is
            // normalised, so 3000 of 4000 shows 0.75 of the bar.
            float per = (float)Data.Instance.levelsData.currentScore / (float)GPC.lvlSettings.Stars[2];

			if(per > 1)
				 per = 1.0f;

            score_progress.GetComponent<tk2dClippedSprite>().ClipRect = new Rect (0,0,per,1);
        }
    }

    /// <summary>
    /// Pause button toggle. If a SettingsWindow object exists, it is destroyed and gameplay
    /// resumes; otherwise the pause window opens and receives the gameplay controller.
    /// </summary>
    void OnEventButtonPressed(tk2dButton btn)
    {
        if (btn.name == "pauseBtn")
        {
            GameObject settWindow = GameObject.Find("SettingsWindow");
            if (settWindow != null)
            {
                Destroy(settWindow);
                GameplayController gameController = GameObject.Find("GameField").GetComponent<GameplayController>();
                if (gameController != null) gameController.Resume();
                pauseNow = false;
            }
            else
            {
			Transform pauseWindow = InterfaceHelper.ShowInterfaceElement(InterfaceHelper.InterfaceElementType.GamePauseWindow);
                if (pauseWindow != null)
                {
                    GameplayController gameController = GameObject.Find("GameField").GetComponent<GameplayController>();
                    pauseWindow.GetComponent<GamePauseController>().game = gameController;
                    pauseNow = true;
                }
            }
        }
    }

}
