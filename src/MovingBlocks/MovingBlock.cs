/*
 * Base behaviour for blocks that travel through a sequence of points, where a subclass supplies
 * the first destination and each following one. SetCenterPosition must be called before
 * MoveToDestination, because it sets the centre and picks the first target. The coroutine then
 * walks toward each target and asks for the next one on arrival, without end.
 */
using System.Collections;
using System.Collections.Generic;
using SnakeBalls;
using UnityEngine;

namespace MovingBlocks
{
    public abstract class MovingBlock : MonoBehaviour
    {
        protected Vector3 centerPosition;
        protected Vector3 destination = Vector3.zero;
        protected float movementSpeed = 10f;
        protected float fa;
        [SerializeField] protected float radius;

        /// <summary>
        /// Distance at which a target counts as reached.
        /// </summary>
        const float MovementEpsilon = 0.1f;
        
        public Block block;

        public enum MovingTypes
        {
            Circular,
            Zigzag,
            Horizontal,
            Square,
            Tetris,
            Ellipse
        }

        protected abstract void SetInitialDestination ();

        protected abstract void SetNextDestination ();

        public Vector3 Destination {
            get {
                return destination;
            }
            set {
                destination = value;
            }
        }
        public Vector3 CenterPosition {
            get {
                return centerPosition;
            }
            set {
                centerPosition = value;
            }
        }

        public float MovementSpeed
        {
            get { return movementSpeed; }
            set { movementSpeed = value; }
        }

        protected void OnEnable()
        {
            fa = Spawner.Instance.ExtentY * Spawner.Instance.column * 0.095f;
        }
        
        public void SetCenterPosition (Vector3 position)
        {
            centerPosition = position;
            // Picking the first target here is what replaces the default destination of
            // Vector3.zero.
            SetInitialDestination ();
        }
        
        public virtual void MoveToDestination()
        {
            StartCoroutine(Move(0f));
        }

        public virtual void MoveToDestination(float delay)
        {
            StartCoroutine(Move(delay));
        }

        /// <summary>
        /// The outer loop has no exit, so the coroutine runs until Unity stops it with the
        /// component or its GameObject.
        /// </summary>
        protected virtual IEnumerator Move(float delay)
        {
            yield return new WaitForSeconds(delay);

            while (true)
            {
                // Moves with a fixed step of movementSpeed per second, cut short at the target, so
                // a frame whose step is larger than the 0.1 epsilon cannot overshoot it.
                while ((destination - transform.position).magnitude > MovementEpsilon)
                {
                    Vector3 direction = destination - transform.position;
                    transform.position += direction.normalized * Mathf.Min(movementSpeed * Time.smoothDeltaTime, direction.magnitude);
                    yield return null;
                }
                
                // Arrival is within MovementEpsilon, not exact, so the block may sit up to 0.1
                // units off the target before the subclass picks the next one.
                SetNextDestination();
                // Yielding here stops the loop from spinning within a single frame when the next
                // destination is already within the epsilon.
                yield return null;
            }
        }
    }
}
