/*
 * Scrolls this object vertically by touch drag, keeping its local y between minRange and maxRange.
 * Touch messages come from a ControlsController that Update pumps each frame. Down and Up count
 * fingers to switch drag mode, and Move adds the scaled vertical delta and records it as inertia
 * speed. Once every finger lifts, Update keeps sliding the object by that speed times a decaying
 * factor.
 */
using UnityEngine;
using Core.Controls;

public class TouchMoveController : MonoBehaviour
{
    private Vector2 currentPosition = new Vector2();
    private Vector2 move_start_point = new Vector2();
    private Vector2 inertion_speed = new Vector2();

    private ControlsController cc;

    public float minRange;
    public float maxRange;

    int count_pressed_fingers = 0;
    bool move_mode_now = false;
    bool moveEnabled = true;
    float inertion_k;


    // Use this for initialization
    void Start()
    {
        cc = new ControlsController(Core.Controls.Control.CONTROL_TOUCH);
        cc.AddListener(gameObject);

		// Starts at the lower bound.
		currentPosition = new Vector2(0,minRange);

		CorrectPosition();
    }

    // Update is called once per frame
    void Update()
    {
        cc.Update();

        if(move_mode_now == false)
        {
            if(inertion_k != -1)
            {
                // From 1 the factor reaches 0 after four seconds without a drag.
                inertion_k -= Time.deltaTime / 4f;
                if(inertion_k < 0)
                    inertion_k = 0;
            }
            currentPosition += inertion_speed * inertion_k;
        }
        // Speed also shrinks 10% per frame, so the slide after release adds up to roughly ten
        // times the last drag delta.
        inertion_speed *= 0.9f;
        CorrectPosition();
        transform.localPosition = new Vector3(currentPosition.x, currentPosition.y, transform.localPosition.z);
    }

    void CorrectPosition()
    {
        if (currentPosition.y < minRange)
            currentPosition.y = minRange;

        if (currentPosition.y > maxRange)
            currentPosition.y = maxRange;
    }

	/// <summary>
	/// Only Move checks this flag, so fingers are still counted while disabled.
	/// </summary>
	public void SetEnable(bool enable_)
	{
		if(moveEnabled == enable_)
			return;
		moveEnabled = enable_;
	}

    void OnControlMessage_Down(ControlInfo ci)
    {
        count_pressed_fingers++;
        move_mode_now = count_pressed_fingers > 0;
        if (count_pressed_fingers == 1)
            move_start_point = new Vector2(ci.buttonPos.x, ci.buttonPos.y);
    }

    void OnControlMessage_Move(ControlInfo ci)
    {
        if (moveEnabled == false)
            return;

        if (move_mode_now == true)
        {
            // Deltas are scaled to a 960-pixel-high screen: on a 480-pixel screen, a 10-pixel drag
            // moves 20 units.
            float s = Screen.height / 960.0f;
            Vector2 d = ci.deltaPos / s;
            d.x = 0;
            currentPosition.x += d.x;
            currentPosition.y += d.y;
            inertion_speed = new Vector2(d.x, d.y);
            inertion_k = 1;
        }
    }


    void OnControlMessage_Up(ControlInfo ci)
    {
        count_pressed_fingers--;
        move_mode_now = count_pressed_fingers > 0;
    }
}
