/*
 * Runs the in-level HUD. Start swaps in the level background, fills the level title, score,
 * targets and the time-or-moves counter, and hooks the pause and booster buttons. Booster presses
 * set flags on, or call methods of, the GameplayController singleton. The clock runs only after
 * StartTimer; Update counts whole seconds from time_timer, pushing that start forward while
 * paused, and sends GameInterfaceEndOfTime when the limit is reached. In moves mode, DecClick
 * counts down and sends GameInterfaceEndOfSteps. UpdateInfo redraws targets, star markers, the
 * progress bar and the score from Data.Instance.levelsData.
 */
using UnityEngine;

public class GameInterfaceController : MonoBehaviour
{
    /// <summary>
    /// Moves left; it is only counted down and shown when timeLimit is 0.
    /// </summary>
    public int clickLimit;
	/// <summary>
	/// Seconds allowed; a value of 0 switches the HUD to moves mode.
	/// </summary>
	public int timeLimit = 240;

	public bool IS_NONE = false;
	bool pauseNow = false;

	/// <summary>
	/// Time.time at which the clock started; 0 means the clock is not running, and StartTimer
	/// starts it only from that state.
	/// </summary>
	float time_timer = 0;
	/// <summary>
	/// The last whole second shown, so the counter text is rewritten once per second rather than
	/// every frame.
	/// </summary>
	int curSeconds = 0;
	/// <summary>
	/// Ensures UpdateInfo positions the star markers only on its first call.
	/// </summary>
	bool scoreStageSetuped = false;

	GameObject goTimeOrSteps;
	GameObject goCurScore;

	GameObject textScore;

	tk2dTextMesh text_y_level;

	GameplayController gameplay;

	 /// <summary>
	 /// Handler for GameplayController.Event_Change_Current_Level; it does nothing if the text_leve
	 /// mesh was not found.
	 /// </summary>
	 void ChangeValueY( int value)
	{
		if(text_y_level != null)
		{
			text_y_level.text = "Rows remained: " + value;
			text_y_level.Commit();
		}
	}

	// Use this for initialization
	void Start ()
	{
		LoadActualBack();

		Core.Helpers.GameObjectHelper.SetText(GameObject.Find("levelTitle"), "Level " + (Data.Instance.levelsData.currentLevel + 1));
		textScore = GameObject.Find("text_score");
		Core.Helpers.GameObjectHelper.SetText(textScore, "0");

		var interfaceTop = GameObject.Find("Interface/interface_top");
		if(interfaceTop != null)
		{
			var pos = interfaceTop.transform.position;
			// Scales the top bar's world y by aspect_ratio_diff; e.g. y 4 with a diff of 1.2 moves
			// it to 4.8.
			pos.y = pos.y * Data.Instance.aspect_ratio_diff;
			interfaceTop.transform.position = pos;
		}

		// Both GameField and text_leve must exist, since GetComponent is called on the Find result
		// without a null check.
		gameplay = GameObject.Find("GameField").GetComponent<GameplayController>();
		text_y_level = GameObject.Find("text_leve").GetComponent<tk2dTextMesh>();
		GameplayController.Event_Change_Current_Level += ChangeValueY;
		GameplayController.currentYLevel = GameplayController.currentYLevel;


		var pauseBtn = GameObject.Find("pauseBtn");
		if(pauseBtn != null)
		{
			pauseBtn.GetComponent<tk2dButton>().ButtonPressedEvent += OnEventButtonPressed;
		}
		// The pause button stops the clock (pauseNow); the pause, exit or settings window starts it again.
		EventManager.ListenEvent("ResumeTimer", ResumeTimer);

		Core.Helpers.GameObjectHelper.SetText(GameObject.Find("Interface/interface_top/level_number"), "Level " + (Data.Instance.levelsData.currentLevel + 1));

		goTimeOrSteps = GameObject.Find("Interface/interface_top/time_or_steps");
		if(goTimeOrSteps)
		{
			Transform title = goTimeOrSteps.transform.FindChild("title");
			if(title != null)
			{
				title.GetComponent<tk2dTextMesh>().text = timeLimit == 0 && clickLimit > 0 ? "Moves" : "Time";
				title.GetComponent<tk2dTextMesh>().Commit();
			}

			Transform value = goTimeOrSteps.transform.FindChild("value");
			if(value != null)
			{
				var strTime = Core.Format.Converter.SecondsToTimeString(timeLimit);
				if(timeLimit == 0 && clickLimit > 0)
				{
					strTime = clickLimit.ToString();
				}
				value.GetComponent<tk2dTextMesh>().text = strTime;
				value.GetComponent<tk2dTextMesh>().ForceBuild();
			}
		}

		goCurScore = GameObject.Find("Interface/interface_top/current_score");

		var preGame = GameObject.Find("PreGame");
		if(preGame != null)
		{
			// Registers this object with the PreGame dispatcher; OnEvent_PreGameClose below starts
			// the clock when it is invoked.
			preGame.GetComponent<EventDispatcher>().AddListener(gameObject);
		}

		// root_btn must be set before AddEventPressed runs, because it looks up each button under
		// it.
		root_btn = transform.Find("interface_down");
		if(root_btn != null)
		{
			AddEventPressed("btn_tnt", OnBoostButtonPressed);
			AddEventPressed("btn_drill", OnBoostButtonPressed);
			AddEventPressed("btn_rocket_drill", OnBoostButtonPressed);
			AddEventPressed("btn_color", OnBoostButtonPressed);
			AddEventPressed("btn_hammer", OnBoostButtonPressed);
			AddEventPressed("btn_color_replace", OnBoostButtonPressed);
			AddEventPressed("btn_visible", OnBoostButtonPressed);
			AddEventPressed("btn_group", OnBoostButtonPressed);
			AddEventPressed("btn_rocket_drill_bonus",OnBoostButtonPressed);
			// The bonus rocket button starts hidden and is shown by ActiveVertRocket; if the child
			// is missing, this line throws.
			rocket_bonus_button = root_btn.Find("btn_rocket_drill_bonus");
			rocket_bonus_button.gameObject.SetActive(false);

		}


		// Called last so the targets, star markers and score are drawn from the current level
		// data.
		UpdateInfo();
	}

	void LoadActualBack()
	{
		// An empty path means the level has no custom background, so the existing "back" object is
		// kept.
		string patch = THHelper.FindActualBack(Data.Instance.levelsData.currentLevel);
		if(patch != string.Empty)
		{
			Texture2D tex = THHelper.LoadTexture(patch, patch, true);
			if(tex != null)
			{
				Vector3 pos_back = new Vector3(0f,0f,0f);
				Transform old_back = Camera.main.transform.FindChild ("back");
				if(old_back != null)
				{
					// The new sprite takes over the old background's local position.
					// DestroyImmediate removes the old object now rather than at the end of the
					// frame, so only one child named "back" exists when the new one is added.
					pos_back = old_back.transform.localPosition;
					DestroyImmediate(old_back.gameObject);
				}

				tk2dSpriteCollectionSize scale = tk2dSpriteCollectionSize.Explicit (480f, 960f);
				Rect rect = new Rect(0f, 0f, tex.width, tex.height);
				// Anchors the sprite at the texture centre; e.g. a 512x1024 texture gives an
				// anchor of (256, 512).
				Vector2 anchor = new Vector2(rect.width / 2f, rect.height / 2f);
				GameObject go_back = tk2dSprite.CreateFromTexture(tex, scale, rect, anchor);

				go_back.name = "back";
				go_back.transform.parent = Camera.main.transform;
				go_back.transform.localPosition = pos_back;
				
			}
		}
	}


	/// <summary>
	/// Assumes Start found interface_down; otherwise rocket_bonus_button is unset and this throws.
	/// </summary>
	public void ActiveVertRocket()
	{
		rocket_bonus_button.gameObject.SetActive(true);
	}

	/// <summary>
	/// A null name or handler is ignored, and a missing child is skipped silently. A child that
	/// exists must carry a tk2dButton.
	/// </summary>
	void AddEventPressed(string obj_name, tk2dButton.ButtonHandlerDelegate ev)
	{
		if(obj_name == null || ev == null)
		{
			return;
		}
		Transform target = root_btn.Find(obj_name);
		
		if(target != null)
		{
			target.GetComponent<tk2dButton>().ButtonPressedEvent += ev;
		}
	}


	/// <summary>
	/// Dispatches on the pressed object's name. TNT sets its flag on every press. The drill is
	/// armed only if it is not already active. The normal rocket button always arms the rocket. The
	/// bonus rocket button arms it only when the rocket is inactive; it then hides itself and
	/// records the current score in gameplay.last_score. Color and hammer only set flags, while
	/// color replace and visible also call their gameplay method at once.
	/// </summary>
	void OnBoostButtonPressed (tk2dButton source)
	{
		if(source.name == "btn_tnt")
		{
			Debug.Log("TNT SETACITVE");
			GameplayController.Instance.Is_TNT_ACTIVE = true;
			GameAudio.Play("BoostActivate");
		} 
		else if(source.name == "btn_drill")
		{
			if(GameplayController.Instance.Is_Drill_Active == false)
			{
				GameplayController.Instance.Is_Drill_Active = true;
				GameAudio.Play("RocketReady", true);
			}
		}
		else if(source.name == "btn_rocket_drill" || (source.name == "btn_rocket_drill_bonus" && GameplayController.Instance.is_Rocket_Drill_Active == false))
		{
			GameAudio.Play("RocketReady", true);
			GameAudio.Play("BoostActivate");
			GameplayController.Instance.is_Rocket_Drill_Active = true;

			if(source.name == "btn_rocket_drill_bonus")
			{
				source.gameObject.SetActive(false);
				gameplay.is_viev_rocke = false;
				gameplay.last_score = Data.Instance.levelsData.currentScore;
			}
		}
		else if(source.name == "btn_color")
		{
			GameAudio.Play("MagnitClick");
			GameplayController.Instance.is_Color_Active = true;
		}
		else if(source.name == "btn_hammer")
		{
			GameAudio.Play("BoostActivate");
			GameplayController.Instance.is_Hammer_Active = true;
		}
		else if(source.name == "btn_color_replace")
		{
			GameAudio.Play("BoostActivate");
			GameplayController.Instance.is_Color_Replace = true;
			GameplayController.Instance.OnColor_Replace();
		}
		else if(source.name == "btn_visible")
		{
			GameAudio.Play("BoostActivate");
			GameplayController.Instance.is_artefact_use = true;
			GameplayController.Instance.On_Active_Visible_ART();
		}
		else if(source.name == "btn_group")
		{
			GameAudio.Play("BoostActivate");
			GameplayController.Instance.OnGroupBox();
		}
	}

	void OnEvent_PreGameClose(GameObject sender)
	{
		// The clock starts only on timed levels; moves levels never start it.
		if(timeLimit > 0)
		{
			StartTimer();
		}
	}

	public void StartTimer()
	{
		// Because of the time_timer == 0 guard, repeated calls do not restart a clock that is
		// already running.
		if(timeLimit > 0 && time_timer == 0)
		{
			time_timer = Time.time;
		}
	}

	/// <summary>
	/// Bought in the out-of-time window, as on the block-field level: ProfileData.ADDITIONAL_MOVES_COUNT
	/// moves, or on a timed level 15 seconds from now.
	/// </summary>
	public void AddMovesOrTime()
	{
		// Replaces the move count rather than adding to it.
		if(timeLimit == 0)
		{
			clickLimit = ProfileData.ADDITIONAL_MOVES_COUNT;
			Core.Helpers.GameObjectHelper.SetText(goTimeOrSteps.transform.FindChild("value"), clickLimit.ToString());
		}
		else
		{
			// After time runs out, Update has reset time_timer to 0, so StartTimer restarts the
			// clock from now. The stale curSeconds, e.g. 240, differs from the new 0, which makes
			// the next Update redraw the counter as 15 seconds.
			timeLimit = 15;
			StartTimer();
		}
	}

	/// <summary>
	/// Lowers the move count and its display only in moves mode, and reports the last move; in
	/// time mode it does nothing.
	/// </summary>
	public void DecClick()
	{
		if(timeLimit == 0 && clickLimit > 0)
		{
			clickLimit --;
			if(goTimeOrSteps != null)
			{
				Transform tfValue = goTimeOrSteps.transform.FindChild("value");
				if(tfValue != null)
				{
					tfValue.GetComponent<tk2dTextMesh>().text = clickLimit.ToString();
					tfValue.GetComponent<tk2dTextMesh>().ForceBuild();
				}
			}
			// Reaching 0 fails the clickLimit > 0 guard, so the event is sent only once.
			if(clickLimit == 0)
			{
				GetComponent<EventDispatcher>().SendEvent("GameInterfaceEndOfSteps", gameObject);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(time_timer != 0)
		{
			// While paused the start moves on with the clock, so paused time is not counted.
			if(pauseNow)
			{
				time_timer += Time.deltaTime;
			}
			// Whole seconds are truncated; e.g. a start of 10.0 and a Time.time of 75.6 give 65,
			// which shows 175 remaining on a 240-second level.
			int newSeconds = (int)(Time.time - time_timer);
			if(newSeconds != curSeconds)
			{
				curSeconds = newSeconds;
				if(goTimeOrSteps != null)
				{
					string val_str = Core.Format.Converter.SecondsToTimeString(timeLimit - curSeconds);
					Core.Helpers.GameObjectHelper.SetText(goTimeOrSteps.transform.FindChild("value"), val_str);
				}

				if(curSeconds >= timeLimit)
				{
					GetComponent<EventDispatcher>().SendEvent("GameInterfaceEndOfTime", gameObject);
					// Stops the clock, so the event is sent once, and allows AddMovesOrTime to
					// restart it.
					time_timer = 0;
				}
			}
		}
	}

	/// <summary>
	/// Listener for the "ResumeTimer" EventManager event; its argument is ignored.
	/// </summary>
	void ResumeTimer(object obj)
	{
		pauseNow = false;
	}

	void OnDestroy()
	{
		// Removes the handler from the static event so that it no longer calls into a destroyed
		// component.
		GameplayController.Event_Change_Current_Level -= ChangeValueY;
		EventManager.UnlistenEvent("ResumeTimer", ResumeTimer);
	}

	public void UpdateInfo()
	{
		string str = string.Empty;

		// Builds one line per target; currentTarget needs at least as many entries as
		// targetParams.
		for(int i = 0; i < Data.Instance.levelsData.targetParams.Count; i ++)
		{
			str += THHelper.GetLevelTargetString(Data.Instance.levelsData.currentTarget[i], Data.Instance.levelsData.targetParams[i].ToArray()) + "\n";
		}

		transform.FindChild("text_target").GetComponent<tk2dTextMesh>().text = str;
		transform.FindChild("text_target").GetComponent<tk2dTextMesh>().ForceBuild();

		if(!scoreStageSetuped)
		{
			scoreStageSetuped = true;

			//set value

			if(Data.Instance.levelsData.scoreForStars[2] == 0)
			{
				// Prevents division by zero below, and writes the value 1 back into the level
				// data.
				Data.Instance.levelsData.scoreForStars[2] = 1;
			}

			// Places the markers proportionally along the bar at x = 130 + 157 * fraction. For
			// example, star scores of 1000, 2000 and 4000 put marker one at 169.25 and marker two
			// at 208.5; marker three is not moved.
			float sc1 = (float)Data.Instance.levelsData.scoreForStars[0] / (float)Data.Instance.levelsData.scoreForStars[2];
			float sc2 = (float)Data.Instance.levelsData.scoreForStars[1] / (float)Data.Instance.levelsData.scoreForStars[2];

			var tf_sc1 = transform.FindChild("score_stage1").transform.localPosition;
			tf_sc1.x = 130f + 157f * sc1;
			transform.FindChild("score_stage1").transform.localPosition = tf_sc1;
			var tf_sc2 = transform.FindChild("score_stage2").transform.localPosition;
			tf_sc2.x = 130f + 157f * sc2;
			transform.FindChild("score_stage2").transform.localPosition = tf_sc2;
		}

		bool sc1_filled = Data.Instance.levelsData.currentScore >= Data.Instance.levelsData.scoreForStars[0];
		bool sc2_filled = Data.Instance.levelsData.currentScore >= Data.Instance.levelsData.scoreForStars[1];
		bool sc3_filled = Data.Instance.levelsData.currentScore >= Data.Instance.levelsData.scoreForStars[2];

		// Each star sound plays once for the life of this component. If a single update passes
		// every threshold, the sounds play in the order OneStar, ThreeStar, TwoStar.
		if(sc1_filled && !star1_reached)
		{
			GameAudio.Play("OneStar");
			star1_reached = true;
		}

		if((sc1_filled && sc2_filled && sc3_filled) && !star3_reached)
		{
			star3_reached = true;
			GameAudio.Play("ThreeStar");
		}

		if(sc2_filled && !star2_reached)
		{
			star2_reached = true;
			GameAudio.Play("TwoStar");
		}

		transform.FindChild("score_stage1").GetComponent<tk2dSprite>().SetSprite(sc1_filled ? "icon_info_bg_star_filled" : "icon_info_bg_star_empty");
		transform.FindChild("score_stage2").GetComponent<tk2dSprite>().SetSprite(sc2_filled ? "icon_info_bg_star_filled" : "icon_info_bg_star_empty");
		transform.FindChild("score_stage3").GetComponent<tk2dSprite>().SetSprite(sc3_filled ? "icon_info_bg_star_filled" : "icon_info_bg_star_empty");

		Transform target = transform.FindChild("score_progress");
		if(target != null && target.gameObject.activeSelf && target.GetComponent<tk2dClippedSprite>() != null)
		{
			float progress_width = target.GetComponent<tk2dClippedSprite>().ClipRect.width;
			// The score as a fraction of the third-star score, capped at 1; e.g. 3000 of 4000
			// clips the bar to 0.75 of its width.
			float target_width = (float)Data.Instance.levelsData.currentScore / (float)Data.Instance.levelsData.scoreForStars[2];
			if(target_width > 1)
			{
				target_width = 1;
			}

			target.GetComponent<tk2dClippedSprite>().ClipRect = new Rect(0f, 0f, target_width, 1f);	
		}


		if(textScore != null)
		{
			string strRes = THHelper.NumberToNumberAndZpt(Data.Instance.levelsData.currentScore.ToString());
			textScore.GetComponent<tk2dTextMesh>().text = strRes;
			textScore.GetComponent<tk2dTextMesh>().Commit();
		}


		bool find_target = false;
		int cur_coin = 0;
		int dest_coin = 0;
		// Stops at the first gnome-and-artefact or gnome-count target, reading its progress from
		// blocks_finish_info at the same index i.
		for(int i = 0; i < Data.Instance.levelsData.currentTarget.Count; i ++)
		{
			if(Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_GNOMES_AND_ARTEFACTS_COUNT)
			{
				find_target = true;
				cur_coin = gameplay.blocks_finish_info[i].treasures_collected;
				dest_coin = Data.Instance.levelsData.targetParams[i][0];
				break;
			}
			else if(Data.Instance.levelsData.currentTarget[i] == LevelsData.TARGET_GNOMES_COUNT)
			{
				cur_coin = gameplay.blocks_finish_info[i].gnomes_collected;
				dest_coin = Data.Instance.levelsData.targetParams[i][0];
				find_target = true;
				break;
			}
		}
	}

	void OnEventButtonPressed(tk2dButton btn)
	{
		// If a SettingsWindow is open, the press closes it and resumes play. Otherwise it opens
		// the pause window, passes it the gameplay controller and pauses, which sets pauseNow so
		// Update stops counting.
		if(btn.name == "pauseBtn")
		{
			GameObject targetExist = GameObject.Find("SettingsWindow");
			if(targetExist != null)
			{
				Destroy(targetExist);
				GameplayController gameplay = GameObject.Find("GameField").GetComponent<GameplayController>();
				gameplay.Resume();
				this.pauseNow = false;
			}
			else
			{
				Transform newWindow = InterfaceHelper.ShowInterfaceElement(InterfaceHelper.InterfaceElementType.GamePauseWindow);
				if(newWindow != null)
				{
					GameplayController gameplay = GameObject.Find("GameField").GetComponent<GameplayController>();
					newWindow.GetComponent<GamePauseController>().game = gameplay;
					
					gameplay.Pause();
					this.pauseNow = true;
				}
			}
		}
	}

	public void ShowFinalWindow(bool isWin)
	{
		Transform finalWindow = InterfaceHelper.ShowInterfaceElement(InterfaceHelper.InterfaceElementType.LevelCompleteWindow);
		if(finalWindow != null)
		{
			finalWindow.GetComponent<LevCompleteWindowController>().game = GameObject.Find("GameField").GetComponent<GameplayController>();
			finalWindow.GetComponent<LevCompleteWindowController>().score = Data.Instance.levelsData.currentScore;

			int curLevel = Data.Instance.levelsData.currentLevel;
			// Column 3 of the level row, when nonzero, sets the high-score flag. Column 2 supplies
			// the stars on a win, and a loss shows 0 stars.
			bool hsValue = Data.Instance.levelsData.levels[curLevel][3] == 0? false : true;
			finalWindow.GetComponent<LevCompleteWindowController>().highScoreFlag = hsValue;
			finalWindow.GetComponent<LevCompleteWindowController>().levelWin = isWin;
			finalWindow.GetComponent<LevCompleteWindowController>().star = isWin ? Data.Instance.levelsData.levels[curLevel][2] : 0;
		}
	}
	/// <summary>
	/// Ensure each star sound plays only once.
	/// </summary>
	private bool star1_reached = false; 
	private bool star3_reached = false; 
	private bool star2_reached = false;
	private Transform rocket_bonus_button;
	private Transform root_btn;
}
