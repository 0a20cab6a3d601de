using UnityEngine;

namespace UniButton
{
    /// <summary>
    /// Drives controlledButton from the first touch and tracks where that touch began and where it
    /// is now, in screen pixels.
    /// </summary>
    [AddComponentMenu("UniButton/TouchButtonController")]
    public class TouchButtonController : MonoBehaviour
    {
        public TouchButton controlledButton;

        public Vector2 StartTouchPosition { get; private set; }
        public Vector2 CurrentTouchPosition { get; private set; }

        void Update()
        {
            if (Input.touchCount == 0)
            {
                controlledButton.SetPressed(false);
                return;
            }

            Touch touch = Input.GetTouch(0);
            CurrentTouchPosition = touch.position;

            if (!controlledButton.Pressed)
            {
                // A new press starts here; set before onDown so its listeners read a zero drag.
                StartTouchPosition = touch.position;
            }

            controlledButton.SetPressed(touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled);
        }
    }
}
