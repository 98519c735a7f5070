/*
 * Shows the end-of-level popup for a won or lost level. On a win, Start first records the result
 * in the saved level data: progress, the next level's unlock, a one-time gem and usually a life.
 * It then fills in the title, score, stars and buttons. Update keeps the score text in step with
 * the stored current score and runs a two-second "no more moves" message; the window stays hidden
 * while the gnome helper reports ISForwardGnome. Close returns to the map, while next and replay
 * pass through ChartBoostFunc, which may show an interstitial before loading nextScene; replay
 * first spends a life or opens the get-more-lives window.
 */
using UnityEngine;
using Chartboost;

public class LevCompleteWindowController : MonoBehaviour
{
    /// <summary>
    /// Gnome mission helper, polled in Start and Update to decide whether the window may be
    /// revealed yet.
    /// </summary>
    HelperMissionCollectGnome hmc;

    public GameplayController game;
	/// <summary>
	/// Overwritten in Start with levelsData.currentScore, so any inspector value is lost.
	/// </summary>
	public int score;
	public bool highScoreFlag;
	public bool levelWin;
	/// <summary>
	/// Number of stars to fill; for example, 2 fills star1 and star2.
	/// </summary>
	public int star;
    /// <summary>
    /// Starts at -1 so the first UpdateScore call always writes the text, even when the score is 0.
    /// </summary>
    int currentScore = -1;
	public bool gemAdd;
	public GameObject goAddLives;

	string nextScene = "";
    bool firstLevelFirstTime = false;
    bool showedNoMoreMoveDialog = false;
    /// <summary>
    /// Time.time when the no-more-moves message began; 0 means no timer is running.
    /// </summary>
    float levelLoseDialogTimer = 0;

    /// <summary>
    /// Set only by the replay button, so the map music restarts only when the same level is
    /// reloaded.
    /// </summary>
    bool pressedReplayNow = false;


    void Start ()
	{
        GameAudio.Play("popup");
        score = Data.Instance.levelsData.currentScore;
        hmc = HelperMissionCollectGnome.GetController;
		// Counted once per popup; ChartBoostFunc shows an ad only on even counts.
		CBUIManager.chartboostCounter++;
		int level_index = Data.Instance.levelsData.currentLevel + 1;
        firstLevelFirstTime = Data.Instance.levelsData.FirstLevelFirstTime();
		
		Assets.Scripts.GameStatistics.levelNum = level_index;
		Assets.Scripts.GameStatistics.Win = levelWin;
		Assets.Scripts.GameStatistics.UserScore = score;

		if ( levelWin)
		{
            // Keeps lastMaxCompletedLevel as the highest zero-based level won. Right after, the
            // next level's slot 0 is set to 1 to unlock it; the bounds check means winning the
            // last level unlocks nothing.
            if (Data.Instance.levelsData.currentLevel > Data.Instance.levelsData.lastMaxCompletedLevel)
            {
                Data.Instance.levelsData.lastMaxCompletedLevel = Data.Instance.levelsData.currentLevel;
            }
			// unlock next level
			if (Data.Instance.levelsData.currentLevel + 1 < Data.Instance.levelsData.levels.Count)
				Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel + 1][0] = 1;
			// gem
			if (Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][2] == 3 && Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][4] == 0)
			{
				// The gem is given only when the level's stored stars (column 2) equal 3 and its
				// gem flag (column 4) is 0. Setting the flag to 1 means a later three-star win
				// gives no second gem.
				gemAdd = true;
				Data.Instance.profileData.gems++;
				Data.Instance.levelsData.levels[Data.Instance.levelsData.currentLevel][4] = 1;
			}
            Transform image_rewards = transform.Find("image_rewards");
            if (image_rewards != null)
            {
                // Picks the reward art that includes a gem, or the lives-only art when no gem was
                // given this time.
                image_rewards.GetComponent<tk2dSprite>().SetSprite(gemAdd ? "image_rewards" : "image_rewards_only_lives");
            }
			// A won level adds one life, except when FirstLevelFirstTime() was true at Start.
			if (!firstLevelFirstTime)
			{
                Data.Instance.profileData.lives++;
			}
			// Persists the progress, gem and life before any UI is built.
			Data.Instance.Save();
		}

		Transform titleText = transform.Find("level_number");
		if (titleText != null)
		{
			// level_index is one-based; for example, currentLevel 4 gives "Level 5\nComplete!" or
			// "Level 5\nFailed!".
			string text = levelWin ? "Level " + level_index + "\nComplete!" : "Level " + level_index + "\nFailed!";
			titleText.GetComponent<tk2dTextMesh>().text = text;
            titleText.GetComponent<tk2dTextMesh>().ForceBuild();
			// The two shadow texts are used without null checks, so they must exist whenever
			// level_number does.
			titleText = transform.Find("level_number_shadow");
			titleText.GetComponent<tk2dTextMesh>().text = text;
            titleText.GetComponent<tk2dTextMesh>().ForceBuild();
			titleText = transform.Find("level_number_shadow2");
			titleText.GetComponent<tk2dTextMesh>().text = text;
            titleText.GetComponent<tk2dTextMesh>().ForceBuild();
		}

        // A win with a high score gives title_win_highscore, a plain win gives title_win, and any
        // loss gives title_bad whatever highScoreFlag says.
        string imageName = (levelWin) ? (highScoreFlag) ? "title_win_highscore" : "title_win" : "title_bad";
        transform.FindChild("title_win").GetComponent<tk2dSprite>().SetSprite(imageName);
        
		// All three buttons share one handler, which branches on the button's name.
		transform.Find("button_close").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
		transform.Find("button_next").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
		transform.Find("button_replay").GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        
        string scoreStr = THHelper.NumberToNumberAndZpt(score.ToString());
        Core.Helpers.GameObjectHelper.SetText(transform.FindChild("score"), scoreStr);

		if (!levelWin)
		{
			// On a loss the next button is removed and replay becomes a wider, shifted "try again"
			// button; the score and image drop 50 units. EnableButtons tolerates the missing next
			// button afterwards.
			Destroy(transform.Find("button_next").gameObject);
			transform.Find("button_replay").GetComponent<tk2dSprite>().SetSprite("button_try_again");
			transform.Find("button_replay").GetComponent<BoxCollider>().size = new Vector3(350, 80, 0);
			transform.Find("button_replay").transform.Translate(160, 0, 0);
			transform.FindChild("score").Translate(0, -50, 0);
            transform.FindChild("image").Translate(0, -50, 0);

		}
		else
		{
			// A win with no recorded map click sets lastClickedLevel to 1. toNextLevelNow is set
			// here and reassigned later by the close and next buttons.
			if (Data.Instance.levelsData.lastClickedLevel == -1)
			{
				Data.Instance.levelsData.lastClickedLevel = 1;
			}
			Data.Instance.levelsData.toNextLevelNow = true;
		}

		Transform starsPanel = transform.Find("stars");
		if (starsPanel != null)
		{
			// Only the first star objects, up to the count in star, get the filled sprite; missing
			// star objects are skipped and the rest keep their prefab sprite.
			for (int i=0; i<star; i++)
			{
				Transform starObj = starsPanel.Find("star"+(i+1));
				if (starObj != null)
				{
                    starObj.GetComponent<tk2dSprite>().SetSprite("star_filled");
				}
			}
		}

        // These two visibilities are applied again in OnVisibleObj, because revealing the window
        // enables every child renderer.
        transform.FindChild("high_score").renderer.enabled = (highScoreFlag && levelWin); // show right title
        transform.FindChild("image_rewards").renderer.enabled = levelWin;

        // While the helper reports ISForwardGnome, the window stays hidden and Update reveals it
        // once the flag clears.
        if (hmc.ISForwardGnome)
        {
            OnHideObj();        
        }
        else
        {
            OnVisibleObj();
        }
		
	}

    /// <summary>
    /// Reformats the score only when the stored value changed since the last frame, so the text is
    /// not rebuilt every frame.
    /// </summary>
    void UpdateScore()
    {
        int curScore = Data.Instance.levelsData.currentScore;
        if (currentScore != curScore)
        {
            currentScore = curScore;
            string sc = THHelper.NumberToNumberAndZpt(curScore.ToString());
            Core.Helpers.GameObjectHelper.SetText(transform.FindChild("score"), sc);
        }
    }
	
	void Update ()
	{
        // score update
        UpdateScore();

        // After the message has been up more than 2 seconds, hiding it reveals the window through
        // OnVisibleObj; the flags are cleared afterwards so the timer does not fire again.
        if (levelLoseDialogTimer != 0 && showedNoMoreMoveDialog)
        {
            if (Time.time-levelLoseDialogTimer>2.0f)
            {
                EnableNoMoreMovesDialog(false);
                showedNoMoreMoveDialog = false;
                levelLoseDialogTimer = 0;
            }
        }
        else if (hiden)
        {
            if (!hmc.ISForwardGnome)
            {
                OnVisibleObj();
            }
        }
    }
	
	void HandleButtonPressedEvent(tk2dButton source)
	{
		GameAudio.Play("SmallButtonClick");
		
		// Close and next both return to "map", but only next sets toNextLevelNow and can pass
		// through an ad; close loads the map at once.
		if (source.name == "button_close" || source.name == "button_next")
		{
			Data.Instance.levelsData.toNextLevelNow = source.name == "button_next";
			Data.Instance.Save();

			nextScene = "map";
            if (source.name == "button_next")
            {
                ChartBoostFunc();
            }
            else
            {
                Application.LoadLevel(this.nextScene);
            }
		}
		else if (source.name == "button_replay")
		{
			// Replay reloads the current scene; pressedReplayNow makes the map music restart just
			// before the load.
			nextScene = Application.loadedLevelName;
            pressedReplayNow = true;

			// If DecLive() fails, the buttons are disabled and the get-more-lives window is
			// created in front (z -70, y 45) with both callbacks wired. Otherwise the replay
			// proceeds at once.
			if (!Data.Instance.profileData.DecLive())
			{
                EnableButtons(false);
				goAddLives = Instantiate(Resources.Load("Prefabs/interface_elements/GetMoreLiveWindow")) as GameObject;
				if (goAddLives != null)
				{
					Vector3 newPos = goAddLives.transform.position;
					newPos.z = -70;
					newPos.y = 45;
					goAddLives.transform.position = newPos;

					goAddLives.GetComponent<GetMoreLiveWindowController>().OnCloseWindow = OnCloseWindowGetMoreLiveWindow;
					goAddLives.GetComponent<GetMoreLiveWindowController>().OnOpenNotEnoughGemsWindow = OnOpenNotEnoughGemsWindow;
				}
			}
			else
			{
                ChartBoostFunc();
			}
		}
	}

    void EnableButtons(bool enable)
    {
        if (transform.Find("button_close") != null)
        {
            transform.Find("button_close").GetComponent<tk2dButton>().enabled = enable;
        }
        if (transform.Find("button_next") != null)
        {
            transform.Find("button_next").GetComponent<tk2dButton>().enabled = enable;
        }
        if (transform.Find("button_replay") != null)
        {
            transform.Find("button_replay").GetComponent<tk2dButton>().enabled = enable;
        }
    }

	/// <summary>
	/// Closing the lives window re-enables the buttons and tries DecLive() again; the replay starts
	/// only if a life can be spent now, otherwise the popup stays open.
	/// </summary>
	void OnCloseWindowGetMoreLiveWindow(GameObject go)
	{
        EnableButtons(true);
		if (Data.Instance.profileData.DecLive())
		{
            ChartBoostFunc();
		}
	}

	/// <summary>
	/// Only hooks the close callback when the passed object actually carries a
	/// NotEnoughGemsWindowController.
	/// </summary>
	void OnOpenNotEnoughGemsWindow(GameObject go)
	{
		if ((bool)go && go.GetComponent<NotEnoughGemsWindowController>() != null)
		{
			go.GetComponent<NotEnoughGemsWindowController>().OnClose = OnCloseNotEnoughGemsWindow;
        }
	}

    /// <summary>
    /// Removes the lives window together with the gems window and gives the buttons back, leaving
    /// the popup open.
    /// </summary>
    void OnCloseNotEnoughGemsWindow(string result, NotEnoughGemsWindowController t)
    {
        if (goAddLives != null)
        {
            GameObject.DestroyObject(goAddLives);
            goAddLives = null;
        }
        EnableButtons(true);
    }
	
	/// <summary>
	/// Removes any objects named after the three result sounds when the popup goes away.
	/// </summary>
	void OnDestroy()
	{
		DelObject("WithoutHighScore");
		DelObject("HighScore");
		DelObject("Loose");
	}
	
	/// <summary>
	/// GameObject.Find returns only an active object with that name, so an inactive one is left
	/// alone.
	/// </summary>
	void DelObject(string name)
	{
		
		GameObject go = GameObject.Find(name);
		if (go != null)
		{
			GameObject.DestroyObject(go);
		}
	}
    
    // no more moves
    void EnableNoMoreMovesDialog(bool show)
    {
        // Showing hides every renderer of the window first and then enables only
        // noMoreMovesMessage. Hiding goes through OnVisibleObj, and the message renderer is
        // switched off after that returns.
        if (show)
        {
            OnHideObj();
        }
        else
        {
            OnVisibleObj();
        }

        Core.Render.RenderHelper.EnableRenderer(transform.FindChild("noMoreMovesMessage"), show, true);
    }

    void OnVisibleObj()
    {
        // The first call on a loss starts the timer and the message, then returns. On a win, the
        // message is marked done and EnableNoMoreMovesDialog(false) re-enters this method, which
        // now falls through to the reveal.
        if (!levelWin && !showedNoMoreMoveDialog) // in lose level - show dialog
        {
            levelLoseDialogTimer = Time.time; // dialog show timer
            showedNoMoreMoveDialog = true; // not show again
            EnableNoMoreMovesDialog(true);
            return;
        }
        else if (levelWin && !showedNoMoreMoveDialog)
        {
            levelLoseDialogTimer = Time.time; // dialog show timer
            showedNoMoreMoveDialog = true; // not show again
            EnableNoMoreMovesDialog(false);
            return;
        }
        
        // showed makes the reveal, the event and the result sound happen once, even when this
        // method is reached again.
        if (showed)
        {
            return;
        }
        showed = true;
        EventManager.CreateEvent("ChangeStatusActive", false);
        hiden = false;

        // Enables every child renderer, including ones meant to stay off, so the next two lines
        // apply the win and high-score visibility again.
        Renderer[] objList = gameObject.GetComponentsInChildren<Renderer>();

        foreach (Renderer childRenderer in objList)
        {
            childRenderer.enabled = true;
        }

        transform.FindChild("high_score").renderer.enabled = (highScoreFlag && levelWin); // show right title
        transform.FindChild("image_rewards").renderer.enabled = levelWin;
        // Stops the map music object if it is found and has an AudioSource.
        GameObject mapMusic = GameObject.Find("Treasure Hunters_Gnome's Fete");
        if (mapMusic != null)
        {
            if (mapMusic.audio != null)
            {
                mapMusic.audio.Stop();
            }
        }

        if (levelWin)
        {
            // The soundLevelComplete object is kept across scene loads so the result sound can
            // keep playing through the scene change; without it GameAudio plays the sound its own
            // way.
            GameObject snd = GameObject.Find("soundLevelComplete");
            if (snd != null)
            {
                GameObject.DontDestroyOnLoad(snd);
                GameAudio.Play((highScoreFlag ? "HighScore" : "WithoutHighScore"), snd.GetComponent<AudioSource>());
            }
            else
            {
                GameAudio.Play((highScoreFlag ? "HighScore" : "WithoutHighScore"));
            }
        }
        else
        {
            GameAudio.Play("Loose");
        }
    }

    bool hiden = false;
    bool showed = false;

    void OnHideObj()
    {
        hiden = true;
        Renderer[] objList = gameObject.GetComponentsInChildren<Renderer>();

        foreach (Renderer childRenderer in objList)
        {
            childRenderer.enabled = false;
        }
    }

    void ChartBoostFunc()
    {
        // An ad is shown when the popup count is even and currentLevel is 5 or more (the sixth
        // level onward). For example, count 4 with currentLevel 5 shows an ad, while count 5 loads
        // nextScene at once.
        if (CBUIManager.chartboostCounter % 2 == 0 && Data.Instance.levelsData.currentLevel >=5)
        {

            CBBinding.showInterstitial("default");

            // The same handler is hooked to close, click and failure to load, so the scene loads
            // however the interstitial ends.
            CBManager.didCloseInterstitialEvent += didCloseInterstitialEvent;
            CBManager.didClickInterstitialEvent += didCloseInterstitialEvent;
            CBManager.didFailToLoadInterstitialEvent += didCloseInterstitialEvent;

            Debug.Log("CBBinding.showInterstitial");
        }
        else
        {
            // The map music was stopped in OnVisibleObj, so a replay starts it again before
            // reloading.
            if (pressedReplayNow)
            {
                GameObject snd = GameObject.Find("Treasure Hunters_Gnome's Fete");
                if (snd != null)
                {
                    if (snd.audio != null)
                    {
                        snd.audio.Play();
                    }
                }
            }
            Application.LoadLevel(nextScene);
        }
    }

    void didCloseInterstitialEvent(string location)
    {
        Debug.Log("didCloseInterstitialEvent: " + location);

        // All three subscriptions are removed first, so a later ad event cannot trigger a second
        // load through this handler.
        CBManager.didCloseInterstitialEvent -= didCloseInterstitialEvent;
        CBManager.didClickInterstitialEvent -= didCloseInterstitialEvent;
        CBManager.didFailToLoadInterstitialEvent -= didCloseInterstitialEvent;

        if (pressedReplayNow)
        {
            GameObject snd = GameObject.Find("Treasure Hunters_Gnome's Fete");
            if (snd != null)
            {
                if (snd.audio != null)
                {
                    snd.audio.Play();
                }
            }
        }

        Application.LoadLevel(nextScene);        
    }

}
