/*
 * Out-of-steps popup that closes itself after 8 seconds of unpaused time. Start raises
 * SetStatusGnome true and ChangeStatusActive false, wires the close and buy buttons and shows the
 * step price. OnDestroy raises SetStatusGnome false on every exit. With enough gems, buy spends
 * them, saves, sends OutOfTimeBuy and destroys the window. Without enough, it opens AddGemsWindow
 * and freezes the buttons and timer until that window's close callback. Closing by button or by
 * timeout goes through CloseDialog, which sends OutOfTimeCloseWindow.
 */
using UnityEngine;
using Core;
using Core.Helpers;

public class OutOfTimeStepsWindowController : MonoBehaviour {
 
    private int counter = 0;
    private float timer = 0f;
    private GameObject goCounter = null;

    private bool closed = false;
    private bool pausedNow = false;
    private void OnDestroy()
    {
        EventManager.CreateEvent("SetStatusGnome", false);
    }
	// Use this for initialization
    void Start()
    {
        EventManager.CreateEvent("SetStatusGnome", true);
        GameAudio.Play("popup");

        EventManager.CreateEvent("ChangeStatusActive", false);
        GameObject go_title = this.gameObject.Search("outofsteps_title");
        if(go_title != null) 
        {
        }

        GameObject go_close = this.gameObject.Search("close_button");
        if (go_close != null)
        {
            go_close.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        }

        GameObject go_buy = this.gameObject.Search("buy_more_time");
        if (go_buy != null)
        {
            go_buy.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;
        }
        GameObjectHelper.SetText(transform.FindChild("buy_more_time/count_gems"), ProfileData.BUY_STEP_5_MOVES.ToString());

        goCounter = this.gameObject.Search("continue_counter");
        timer = 0;
        counter = 0;
    }

    void HandleButtonPressedEvent(tk2dButton source)
    {
        GameAudio.Play("SmallButtonClick");
        switch (source.name)
        {
            case "close_button":
                CloseDialog();              
                break;
            case "buy_more_time":
                // Allows spending down to exactly zero: with 10 gems and a price of 10, 10 - 10 =
                // 0 passes.
                if (Data.Instance.profileData.gems - ProfileData.BUY_STEP_5_MOVES >= 0)
                {
                    Data.Instance.profileData.gems = Data.Instance.profileData.gems - ProfileData.BUY_STEP_5_MOVES;
                    Data.Instance.Save();
                    Data.Instance.saveNowToServer = true;
                    timer = 0;
                    EventManager.CreateEvent("ChangeStatusActive", true);
                    GetComponent<EventDispatcher>().SendEvent("OutOfTimeBuy", gameObject);
                    DestroyObject(gameObject);
                }
                else
                {
                    EnableWindow(false);
                    TimerPause(true);
                    GameObject new_win_obj = (GameObject)Instantiate(Resources.Load("Prefabs/interface_elements/AddGemsWindow"));
                    if(new_win_obj != null)
                    {
                        // OnCloseWindowAddGems re-enables the buttons and resumes the timer
                        // whether or not gems were added, so the player can press buy again.
                        new_win_obj.GetComponent<AddGemsWindowController>().OnCloseWindow = OnCloseWindowAddGems;
                    }
                    
                }
                break;
        }
    }

    void OnCloseWindowAddGems(GameObject go)
    {
        EnableWindow(true);
        TimerPause(false);
    }

    void EnableWindow(bool enable)
    {
        // Disabling the tk2d buttons blocks presses while the gems window is on top.
        transform.FindChild("close_button").GetComponent<tk2dButton>().enabled = enable;
        transform.FindChild("buy_more_time").GetComponent<tk2dButton>().enabled = enable;
    }

    /// <summary>
    /// pausedNow also stops Update from adding to timer, so time spent in the gems window does not
    /// count toward the 8-second close. The timer sprite animation pauses in step.
    /// </summary>
    void TimerPause(bool pause)
    {
        pausedNow = pause;

        if(pause)
        {
            transform.FindChild("timer").GetComponent<tk2dAnimatedSprite>().Pause();
        }
        else
        {
            transform.FindChild("timer").GetComponent<tk2dAnimatedSprite>().Resume();
        }
    }

	// Update is called once per frame
	void Update () 
    {
        if (!pausedNow) timer = timer + Time.deltaTime;
        // closed keeps the timeout from calling CloseDialog again once it has run.
        if(timer > 8f && !closed)
        {
            CloseDialog();
        }
	}

    void CloseDialog()
    {
        closed = true;
        EventManager.CreateEvent("ChangeStatusActive", true);
        GetComponent<EventDispatcher>().SendEvent("OutOfTimeCloseWindow", gameObject);
        DestroyObject(gameObject);
    }
}
