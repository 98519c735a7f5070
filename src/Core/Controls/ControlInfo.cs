using UnityEngine;

namespace Core.Controls
{
    public class ControlInfo
    {
        /// <summary>
        /// Screen position of the button or finger, in pixels.
        /// </summary>
        public Vector2 buttonPos;
        /// <summary>
        /// Movement in screen pixels since the previous message for the same button or finger.
        /// </summary>
        public Vector2 deltaPos;

        public ControlInfo(Vector2 buttonPos, Vector2 deltaPos)
        {
            this.buttonPos = buttonPos;
            this.deltaPos = deltaPos;
        }
    }
}
