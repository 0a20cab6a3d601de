/*
 * Each frame it watches only the first touch. It stores where the touch began, and when the touch
 * ends it turns a long enough drag into a direction with GetDirection and sends it through one of
 * two static events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Helpers.SwipeDetector
{
    /// <summary>
    /// Turns a touch drag into a swipe direction for one roulette. Swipes only count while
    /// raycastTarget accepts raycasts (the roulette turns it off outside its ready state).
    /// </summary>
    public class SwipeDetection : MonoBehaviour
    {
        public enum DraggedDirection
        {
            Up,
            Down,
            Right,
            Left
        }

        /// <summary>
        /// Static: every SwipeDetection with the same backgroundRoulette flag feeds the same event.
        /// </summary>
        public static Action<DraggedDirection> SkinRouletteSwiped;
        public static Action<DraggedDirection> BackgroundRouletteSwiped;

        public bool backgroundRoulette;
        public Graphic raycastTarget;
        /// <summary>
        /// Compared with the drag length in screen pixels; a drag of (30, 40) is 50 long and just
        /// counts.
        /// </summary>
        public float minDistance = 50f;

        Vector2 startPosition;

        void Update()
        {
            if (Input.touchCount == 0)
            {
                return;
            }

            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                startPosition = touch.position;
            }
            else if (touch.phase == TouchPhase.Ended && raycastTarget.raycastTarget)
            {
                // Reached only on Ended with raycastTarget on. The check is made at release, so a
                // drag begun while it was off still counts. A Canceled touch never swipes.
                Vector2 drag = touch.position - startPosition;

                if (drag.magnitude >= minDistance)
                {
                    Swiped(GetDirection(drag));
                }
            }
        }

        DraggedDirection GetDirection(Vector2 drag)
        {
            // The larger axis wins and a tie goes to the vertical: (80, 60) gives Right, (60, -80)
            // gives Down, (50, 50) gives Up.
            if (Mathf.Abs(drag.x) > Mathf.Abs(drag.y))
            {
                return drag.x > 0 ? DraggedDirection.Right : DraggedDirection.Left;
            }

            return drag.y > 0 ? DraggedDirection.Up : DraggedDirection.Down;
        }

        void Swiped(DraggedDirection direction)
        {
            Action<DraggedDirection> swiped = backgroundRoulette ? BackgroundRouletteSwiped : SkinRouletteSwiped;

            if (swiped != null)
            {
                swiped(direction);
            }
        }
    }
}
