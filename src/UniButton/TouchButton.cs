using System;
using UnityEngine;

namespace UniButton
{
    /// <summary>
    /// A button held by touch: Pressed while held, onDown on each press.
    /// </summary>
    [AddComponentMenu("UniButton/TouchButton")]
    public class TouchButton : MonoBehaviour
    {
        public Action onDown;

        public bool Pressed { get; private set; }

        internal void SetPressed(bool pressed)
        {
            if (Pressed == pressed)
            {
                return;
            }

            Pressed = pressed;

            if (pressed && onDown != null)
            {
                onDown();
            }
        }
    }
}
