/*
 * Enforces a level's move limit or time limit. Setup starts a click limit when Click is non-zero,
 * otherwise a timer when Timer is non-zero; the StartClickLimit and StartTimerLimit events can
 * start either one directly. In click mode each OnClickBox counts down and raises OutClick once at
 * zero. In time mode Update counts down by frame time unless paused and raises OutTime once.
 * CompleadGameRM disables the component, which stops Update.
 */
using UnityEngine;

public class TimeAndClick : MonoBehaviour {

    private int click;
    public float time;
    private int limit_click;

    public ModeGame Status = ModeGame.None;

    private bool limit_click_status = false;
    private bool limit_time_status = false;

    private bool pause;

    public enum ModeGame
    {
        None,
        Time,
        Click
    }

    void Update()
    {
        if (Status == ModeGame.Time)
        {
            if (pause)
            {
                return;
            }

            // Set once time reaches zero, so OutTime fires once per started timer; StartTimer
            // clears it.
            if (limit_time_status)
            {
                return;
            }
            time -= Time.deltaTime;
            EventManager.CreateEvent("OnChangeTime",time);
            // time can go slightly negative on the last frame: 0.01 left minus a 0.02 frame gives
            // -0.01, and that value is the one published.
            if (time <= 0)
            {
                limit_time_status = true;
                EventManager.CreateEvent("OutTime", null);
                Debug.Log("OutTime");
            }
        }
    }

    void EndGame(object obj) {
        enabled = false;
    }

    void Start()
    {
        EventManager.ListenEvent("CompleadGameRM", EndGame);
        EventManager.ListenEvent("OnClickBox", OnClick);
        EventManager.ListenEvent("StartClickLimit", StartClickLimit);
        EventManager.ListenEvent("PauseTimer", PauseTimer);
        EventManager.ListenEvent("ResumeTimer", ResumeTimer);
        EventManager.ListenEvent("StartTimerLimit", StartTimer);
        
    }

    private void OnClick(object obj)
    {
        if (Status == ModeGame.Click)
        {
            if (limit_click_status)
            {
                return;
            }
            click--;
            EventManager.CreateEvent("OnChangeClick",click);
            if (click <= 0)
            {
                limit_click_status = true;
                EventManager.CreateEvent("OutClick", null);
            }
        }
    }

    public bool GetLockLimitClick {
        get{
            return limit_click_status;
        }
    }

    void StartClickLimit(object obj)
    {
        // The payload must be a boxed int, as Setup passes it. limit_click keeps the starting
        // value.
        limit_click = (int)obj;
        limit_click_status = false;
        Status = ModeGame.Click;
        click = limit_click;
        EventManager.CreateEvent("UpdateInterface",click);
    }

    void StartTimer(object obj)
    {
        time = (float)obj;
        Status = ModeGame.Time;
        limit_time_status = false;
        EventManager.CreateEvent("OnChangeTime", time);
    }

    void ResumeTimer(object obj)
    {
        pause = false;
    }

    void PauseTimer(object obj)
    {
        pause = true;
    }

    public void Setup(LevelSettingsData lsd)
    {
        if (lsd.Click != 0)
        {
            StartClickLimit(lsd.Click);
        }
        else if (lsd.Timer != 0)
        {
            StartTimer((float)lsd.Timer);
        }
    }
}
