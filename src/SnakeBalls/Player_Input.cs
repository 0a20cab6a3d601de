/*
 * Touch input for the ball snake. When GameStick is pressed down, it records the main ball's
 * physical x as the drag start and raises onDown. HorizontalTarget is the drag start plus the
 * stick's horizontal value scaled to world units. For example, start 1.5, Horizontal 2 and factor
 * 0.5 give 2.5.
 */
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/Player_Input")]
    public class Player_Input : Input_Base
    {
        public BallSnake ballSnake;

        float dragStartHorizontalPosition;

        public override float Rectification
        {
            // Adds to the drag start rather than replacing it, so a value of -0.2 moves every
            // later target 0.2 to the left.
            set { dragStartHorizontalPosition += value; }
        }
        public override bool Pressed
        {
            get
            {
                return GameStick.Instance.touchButtonController.controlledButton.Pressed;
            }
        }

        public override float HorizontalTarget
        {
            get
            {
                return dragStartHorizontalPosition +
                    GameStick.Instance.Horizontal * BallMovementManager.Instance.HorizontalCentimeterToWorldUnit;
            }
        }

        Vector3 Position_Physical
        {
            get { return ballSnake.MainBall.movementController.Position_Physical; }
            set { ballSnake.MainBall.movementController.Position_Physical = value; }
        }

        Vector3 Position_Visual
        {
            get
            {
                return ballSnake.MainBall.movementController.Position_Visual;
            }
        }

        void OnEnable()
        {
            GameStick.onDown += OnDown;
        }

        void OnDisable()
        {
            GameStick.onDown -= OnDown;
        }

        void OnDown()
        {
            if (ballSnake.MainBall == null) {    //if the ball is dead.
                return;
            }

            dragStartHorizontalPosition = Position_Physical.x;
            NotifyOnDown();
        }
    }
}
