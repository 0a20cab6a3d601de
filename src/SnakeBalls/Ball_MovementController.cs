/*
 * Drives one ball's Rigidbody2D on each physics step. OnEnable resets the rigidbody, the collider
 * and the smoothing state. The first Update after that subscribes OnDown to the snake's input, and
 * OnDisable removes it. While Active, FixedUpdate smooths the horizontal velocity toward the input
 * target, or back inside HorizontalAmplitudeMax when input is not pressed, and smooths the
 * vertical velocity toward the snake's speed. Turning Active off leads to OnDeactivate, which
 * destroys the rigidbody and either turns the collider into a scaled trigger (versus mode) or
 * disables it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/Ball_MovementController")]
    public class Ball_MovementController : MonoBehaviour
    {
        //------------------------------------------------------------------------------
        // Variables
        //------------------------------------------------------------------------------

        #region Fields

        [Header("Parameters")]

        [Header("Refs")]
        [Tooltip("Optional")]
        public Ball ball;

        [Tooltip("OPTIONAL: Automatically Create and use a new one if not defined.")]
        public Rigidbody2D rigidbodyComponent;

        #endregion

        #region Runtime Fields

        // Movement controller's HorizontalMovement variables
        private float currentHorizontalSmoothVelocity;
        /// <summary>
        /// The smooth-velocity fields hold the running state that SmoothDamp updates by reference;
        /// reset them to restart smoothing from rest.
        /// </summary>
        private float currentVerticalSmoothVelocity;
        private float currentVerticalVelocity;
        /// <summary>
        /// lastCommand_NextHorizontal is the x the previous step aimed for.
        /// lastCommand_Rectification collects the offsets that are reported to the input on the
        /// next pressed step.
        /// </summary>
        private float lastCommand_NextHorizontal;
        private float lastCommand_Rectification;

        private bool active;
        /// <summary>
        /// Set by OnEnable and consumed by the first Update, which subscribes to input.
        /// pluggedToSnakeInput records the subscription so OnDisable removes it only if it was
        /// added.
        /// </summary>
        private bool firstUpdateAfterEnable;
        private bool pluggedToSnakeInput;

        /// <summary>
        /// The collider radius is read only on the first enable, so later enables restore the
        /// original radius rather than the one scaled in OnDeactivate.
        /// </summary>
        private bool firstEnable = true;
        private float initialRadius;

        #endregion

        //------------------------------------------------------------------------------
        // Access
        //------------------------------------------------------------------------------

        public bool Active
        {
            get
            {
                return active;
            }
            // Setting true re-enables the component so FixedUpdate resumes. Setting false while
            // still enabled is left to the next FixedUpdate, which deactivates and disables.
            // Setting false while already disabled calls OnDeactivate at once, since no
            // FixedUpdate would run.
            set
            {
                active = value;
                if (active)
                {
                    enabled = true;
                }
                else if (!enabled)
                {
                    OnDeactivate();
                }
            }
        }

        public Vector3 Position_Physical
        {
            get
            {
                return rigidbodyComponent.position;
            }
            // Writes both the rigidbody and the transform, so the visual position matches at once
            // instead of waiting for interpolation to catch up.
            set
            {
                rigidbodyComponent.position = value;
                transform.position = value;
            }
        }

        /// <summary>
        /// With interpolation on, this visual position can lag behind Position_Physical.
        /// </summary>
        public Vector3 Position_Visual
        {
            get
            {
                return transform.position;
            }
        }

        public float VerticalVelocity
        {
            get
            {
                return currentVerticalVelocity;
            }
        }

        //------------------------------------------------------------------------------
        // Unity Messages
        //------------------------------------------------------------------------------

        private void OnEnable()
        {
            if (firstEnable)
            {
                firstEnable = false;
                if ((ball != null) && (ball.sphereCollider != null))
                    initialRadius = ball.sphereCollider.radius;
            }

            // Rigidbody Component
            if (rigidbodyComponent == null)
                rigidbodyComponent = gameObject.AddComponent<Rigidbody2D>();

            // Rotation is locked and gravity turned off, so the ball moves only through the
            // velocity set in UpdateMovement.
            rigidbodyComponent.constraints = RigidbodyConstraints2D.FreezeRotation;
            rigidbodyComponent.gravityScale = 0;
            rigidbodyComponent.interpolation = RigidbodyInterpolation2D.Interpolate;
            rigidbodyComponent.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

            // Collider
            if (ball != null)
            {
                ball.gameObject.layer = LayerMask.NameToLayer("Ball");
                if (ball.sphereCollider != null)
                {
                    ball.sphereCollider.isTrigger = false;
                    // Restores the full radius and a solid collider, undoing the trigger and
                    // scaled radius that OnDeactivate may have set.
                    ball.sphereCollider.radius = initialRadius;
                    ball.sphereCollider.enabled = true;
                }
            }

            currentHorizontalSmoothVelocity = 0;
            currentVerticalSmoothVelocity = 0;
            // Clearing every velocity lets a pooled ball start again from rest.
            rigidbodyComponent.velocity = Vector3.zero;
            currentVerticalVelocity = 0;

            // everything is initialized from that component (rigidbody and collider)
            firstUpdateAfterEnable = true;

            // Aiming at the current x makes the first rectification measured from zero.
            lastCommand_NextHorizontal = Position_Visual.x;
            lastCommand_Rectification = 0;
        }

        private void OnDisable()
        {
            if (pluggedToSnakeInput)
            {
                pluggedToSnakeInput = false;
                ball.Snake.input.onDown -= OnDown;
            }
        }

        private void Update()
        {
            if (firstUpdateAfterEnable)
            {
                firstUpdateAfterEnable = false;
                ball.Snake.input.onDown += OnDown;
                pluggedToSnakeInput = true;
            }
        }

        private void FixedUpdate()
        {
            // The inactive branch runs once: it deactivates, then disables the component so
            // FixedUpdate stops.
            if (!active)
            {
                OnDeactivate();
                enabled = false;
                return;
            }

            UpdateMovement();

        }

        //------------------------------------------------------------------------------
        // Private Methods
        //------------------------------------------------------------------------------

        private void UpdateMovement()
        {
            if (!GameFramework.Game.Instance.IsGameStarted)
                return;

            // Movement
            Vector3 newVelocity = rigidbodyComponent.velocity;

            // Horizontal
            if (ball.Snake.input.Pressed)
            {
                // Horizontal Position
                var currentHorizontal = rigidbodyComponent.position.x;

                // calculate the rectification - avoid to manage the smoothEffect implicitly -> smoothnes is user parameter than inner cause -> more explicit for user, easier to handle
                lastCommand_Rectification += currentHorizontal - lastCommand_NextHorizontal;
                // Rectification is where the rigidbody ended minus where the last step aimed, plus
                // any clamp offsets. It is handed to the input and then cleared. For example,
                // aiming at 2.0 and landing at 1.8 reports -0.2.
                ball.Snake.input.Rectification = lastCommand_Rectification;
                lastCommand_Rectification = 0;

                // Horizontal Target
                var currentHorizontalTarget = ball.Snake.input.HorizontalTarget;

                // rectification because "transform.position.x" is the "smooth position" which will end slower than "currentHorizontalTarget"
                float HorizontalAmplitudeMax = BallMovementManager.Instance.HorizontalAmplitudeMax;
                float currentHorizontalTargetAbs = Mathf.Abs(currentHorizontalTarget);
                // The target is pulled back inside the allowed amplitude. For example, with a
                // maximum of 3 and a target of -4.5, the factor is (3 - 4.5) * -1 = 1.5, which
                // gives -3; the 1.5 is also reported next step.
                if (currentHorizontalTargetAbs > HorizontalAmplitudeMax)
                {
                    float rectificationFactor = (HorizontalAmplitudeMax - currentHorizontalTargetAbs) * Mathf.Sign(currentHorizontalTarget);
                    currentHorizontalTarget += rectificationFactor;
                    lastCommand_Rectification += rectificationFactor;
                }

                float nextHorizontal = Mathf.SmoothDamp(currentHorizontal, currentHorizontalTarget, ref currentHorizontalSmoothVelocity, BallMovementManager.Instance.HorizontalSmoothTime);
                lastCommand_NextHorizontal = nextHorizontal;
                // Dividing the step's displacement by fixedDeltaTime gives the velocity that
                // reaches nextHorizontal in one physics step. For example, 0.1 over 0.02 s gives
                // 5.
                newVelocity.x = (nextHorizontal - currentHorizontal) / Time.fixedDeltaTime;

                if (BallMovementManager.Instance.limitHorizontalSpeed)
                {
                    newVelocity.x = Mathf.Clamp(newVelocity.x, -BallMovementManager.Instance.HorizontalSpeedMax, BallMovementManager.Instance.HorizontalSpeedMax);
                }
            }
            else
            {
                // When input is not pressed, the visual x is checked against the amplitude. Only a
                // ball outside it is steered back, damping from the physical x, and otherwise
                // horizontal velocity is zero.
                var currentHorizontal = transform.position.x;
                float HorizontalAmplitudeMax = BallMovementManager.Instance.HorizontalAmplitudeMax;
                float currentHorizontalAbs = Mathf.Abs(currentHorizontal);
                if (currentHorizontalAbs > HorizontalAmplitudeMax)
                {
                    var currentHorizontalPhysical = rigidbodyComponent.position.x;
                    float rectificationFactor = (HorizontalAmplitudeMax - currentHorizontalAbs) * Mathf.Sign(currentHorizontal);
                    currentHorizontal += rectificationFactor;
                    lastCommand_Rectification += rectificationFactor;

                    float nextHorizontal = Mathf.SmoothDamp(currentHorizontalPhysical, currentHorizontal, ref currentHorizontalSmoothVelocity, BallMovementManager.Instance.HorizontalSmoothTime);
                    lastCommand_NextHorizontal = nextHorizontal;
                    newVelocity.x = (nextHorizontal - currentHorizontalPhysical) / Time.fixedDeltaTime;

                    if (BallMovementManager.Instance.limitHorizontalSpeed)
                    {
                        newVelocity.x = Mathf.Clamp(newVelocity.x, -BallMovementManager.Instance.HorizontalSpeedMax, BallMovementManager.Instance.HorizontalSpeedMax);
                    }
                }
                else
                {
                    newVelocity.x = 0;
                }
            }

            float physicalVerticalVelocity = rigidbodyComponent.velocity.y;
            var VerticalSpeed = ball.Snake.VerticalSpeed;
            // Fast sideways motion slows the forward speed. For example, with a weight of 0.5, a
            // threshold of 10 and vx = 5, the speed is scaled by 1 - 0.5 * 0.5 = 0.75. At |vx| at
            // or above the threshold, the scale is 1 - weight.
            VerticalSpeed = VerticalSpeed * (1 - BallMovementManager.Instance.verticalToHorizontalWeight * Mathf.Clamp01(Mathf.Abs(newVelocity.x / BallMovementManager.Instance.verticalToHorizontalTreshold)));

            // Vertical calculation
            float nextVerticalVelocity = (Mathf.SmoothDamp(
                physicalVerticalVelocity,
                VerticalSpeed,
                ref currentVerticalSmoothVelocity,
                BallMovementManager.Instance.VerticalSmoothTime));

            newVelocity.y = nextVerticalVelocity;
            // Stored so VerticalVelocity reports the value that was actually applied.
            currentVerticalVelocity = nextVerticalVelocity;

            rigidbodyComponent.velocity = newVelocity;
        }

        private void OnDown()
        {
            if (rigidbodyComponent == null)
                return; // dirty optim for safety

            // A new press restarts from the current visual x with no carried rectification or
            // smoothing velocity, so the ball does not jump or keep old momentum.
            lastCommand_NextHorizontal = Position_Visual.x;
            lastCommand_Rectification = 0;
            currentHorizontalSmoothVelocity = 0;
            currentVerticalSmoothVelocity = 0;
            currentVerticalVelocity = 0;
        }

        private void OnDeactivate()
        {
            if (rigidbodyComponent != null)
            {
                // DestroyImmediate removes the rigidbody at once, so the ball stops being
                // simulated. The field is cleared so that OnEnable adds a fresh rigidbody and
                // OnDown returns early.
                DestroyImmediate(rigidbodyComponent);
                rigidbodyComponent = null;
            }

            if (VersusModeManager.ModeEnabled)
            {
                if (ball != null)
                {

                    // In versus mode an inactive ball stays touchable as part of the snake's body:
                    // it moves to the "SnakeBody" layer with a trigger collider whose radius is
                    // scaled by bodyRadiusScale.
                    ball.gameObject.layer = LayerMask.NameToLayer("SnakeBody");
                    if (ball.sphereCollider != null)
                    {
                        ball.sphereCollider.isTrigger = true;

                        float radius = initialRadius;
                        if (BallMovementManager.Instance != null)
                        {
                            radius *= BallMovementManager.Instance.bodyRadiusScale;
                        }
                        ball.sphereCollider.radius = radius;

                        ball.sphereCollider.enabled = true;
                    }
                }
            }
            else
            {
                ball.sphereCollider.enabled = false;
            }
        }
    }
}
