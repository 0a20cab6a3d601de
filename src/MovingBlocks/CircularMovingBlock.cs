/*
 * Moves a block around centerPosition on a circle of the base class's radius in the XY plane. The
 * angle is in radians and advances 0.1 per step in the direction set by TurnCw.
 */
using UnityEngine;

namespace MovingBlocks
{
    public class CircularMovingBlock : MovingBlock
    {
        private const float AngleIncrementationAmount = 0.1f;

        [SerializeField] private float _angle = 0f;

        private bool _turnCW = true;
        
        public float Angle
        {
            get => _angle;
            set => _angle = value;
        }

        public bool TurnCw
        {
            get => _turnCW;
            set => _turnCW = value;
        }

        private float Radius => radius;

        protected override void SetInitialDestination()
        {
            float deltaX = Mathf.Cos(_angle) * Radius;
            float deltaY = Mathf.Sin(_angle) * Radius;
            destination = centerPosition + new Vector3(deltaX, deltaY, 0);
            // The first point is applied to the transform at once, so the block starts on the
            // circle.
            transform.position = destination;
        }

        protected override void SetNextDestination()
        {
            float deltaX = Mathf.Cos(_angle) * Radius;
            float deltaY = Mathf.Sin(_angle) * Radius;
            destination = centerPosition + new Vector3(deltaX, deltaY, 0);
            // The destination uses the angle before this step's change, and then the angle moves.
            // For example, angle 0 with radius 2 gives center plus (2, 0, 0) and leaves the angle
            // at 0.1.
            _angle += TurnCw ? AngleIncrementationAmount : -AngleIncrementationAmount;
        }
    }
}
