/*
 * Turns the mouse or touch input into Down, Move and Up messages for listener objects. The
 * constructor fixes which input is read, and Update hands each frame to one of two trackers. The
 * mouse tracker keeps a pressed flag and the last position, and the touch tracker keeps the last
 * position for each finger id. This lets every Move or Up carry its movement since the previous
 * message.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Controls
{
    /// <summary>
    /// Not a component: the owner calls Update each frame. Sends OnControlMessage_Down, _Move and
    /// _Up with a ControlInfo to every listener object; one Down and one Up per button or finger.
    /// </summary>
    public class ControlsController
    {
        private Control control;
        private List<GameObject> listeners = new List<GameObject>();
        private bool mousePressed;
        private Vector2 lastMousePos;
        /// <summary>
        /// Holds only fingers whose Down was sent; each entry is dropped on Ended or Canceled.
        /// </summary>
        private Dictionary<int, Vector2> lastTouchPos = new Dictionary<int, Vector2>();

        public ControlsController(Control control)
        {
            this.control = control;
        }

        public void AddListener(GameObject listener)
        {
            listeners.Add(listener);
        }

        public void Update()
        {
            if (control == Control.CONTROL_MOUSE)
            {
                UpdateMouse();
            }
            else
            {
                UpdateTouches();
            }
        }

        private void UpdateMouse()
        {
            Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            // A press starts tracking from its own position, so its Down always carries a zero
            // delta.
            if (Input.GetMouseButtonDown(0))
            {
                mousePressed = true;
                lastMousePos = pos;
                Send("OnControlMessage_Down", pos, Vector2.zero);
            }
            else if (!mousePressed)
            {
                return;
            }
            else if (!Input.GetMouseButton(0))
            {
                // Also ends a press whose release frame this controller missed.
                mousePressed = false;
                Send("OnControlMessage_Up", pos, pos - lastMousePos);
            }
            else if (pos != lastMousePos)
            {
                // A Move is sent only when the position changed. For example, a press at (100,200)
                // then (110,205) sends the delta (10,5) and stores (110,205).
                Send("OnControlMessage_Move", pos, pos - lastMousePos);
                lastMousePos = pos;
            }
        }

        private void UpdateTouches()
        {
            foreach (Touch touch in Input.touches)
            {
                Vector2 last;
                if (touch.phase == TouchPhase.Began)
                {
                    lastTouchPos[touch.fingerId] = touch.position;
                    Send("OnControlMessage_Down", touch.position, Vector2.zero);
                }
                else if (!lastTouchPos.TryGetValue(touch.fingerId, out last))
                {
                    // A finger whose Down was not seen sends nothing, so Downs and Ups stay paired.
                    continue;
                }
                else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    lastTouchPos.Remove(touch.fingerId);
                    // The Up's delta is measured from the last Move, not from the Down.
                    Send("OnControlMessage_Up", touch.position, touch.position - last);
                }
                else if (touch.phase == TouchPhase.Moved && touch.position != last)
                {
                    lastTouchPos[touch.fingerId] = touch.position;
                    Send("OnControlMessage_Move", touch.position, touch.position - last);
                }
            }
        }

        private void Send(string message, Vector2 buttonPos, Vector2 deltaPos)
        {
            ControlInfo info = new ControlInfo(buttonPos, deltaPos);
            // Loops over a copy, so a receiver that adds a listener during the message cannot
            // break the loop; destroyed listeners compare equal to null and are skipped.
            foreach (GameObject listener in listeners.ToArray())
            {
                if (listener != null)
                {
                    listener.SendMessage(message, info, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
