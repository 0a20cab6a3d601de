/*
 * Resolves contact between balls of different snakes. Solid and trigger contacts both go through
 * ProcessCollision. It ignores contacts before the game starts, non-ball colliders, killed balls,
 * balls of the same snake, and cases where both snakes are in fury. Only a ball that is its
 * snake's MainBall acts: it is hit if the other snake is in fury, and otherwise it may cut the
 * other snake at the touched ball. Each side's component receives the event, so a pair can be
 * handled from either end.
 */
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/Ball_Collider")]
    public class Ball_Collider : MonoBehaviour
    {

        //------------------------------------------------------------------------------
        // Fields
        //------------------------------------------------------------------------------

        [Tooltip("REQUIRED")]
        public Ball ball;

        [Tooltip("REQUIRED")]
        public Collider2D collider; // collider of any kind that is in the same gameobject

        //------------------------------------------------------------------------------
        // Unity Messages
        //------------------------------------------------------------------------------

        private void OnCollisionEnter2D(Collision2D collision)
        {
            ProcessCollision(collision.collider);
        }

        private void OnTriggerEnter2D(Collider2D otherCollider)
        {
            ProcessCollision(otherCollider);
        }

        private void ProcessCollision(Collider2D colliderB)
        {
            if (!GameFramework.Game.Instance.IsGameStarted)
                return;

            var ball_ColliderB = colliderB.GetComponent<Ball_Collider>();
            if (ball_ColliderB == null)
                return;

            var ballA = ball;
            var ballB = ball_ColliderB.ball;

            if (ballA.Killed || ballB.Killed)
                return;

            var snakeA = ballA.Snake;
            var snakeB = ballB.Snake;
            if (snakeA == snakeB)
                return;

            bool FuryInProgress_A = snakeA.furyController.FuryInProgress;
            bool FuryInProgress_B = snakeB.furyController.FuryInProgress;
            if (FuryInProgress_A && FuryInProgress_B)
                return;

            // Only the component on snake A's MainBall decides the outcome. A touch on one of A's
            // other balls is handled, if at all, by the other ball's component.
            if (ballA == snakeA.MainBall)
            {
                // If the other snake is in fury, A's main ball is hit. If that leaves A with no
                // balls, B gets the kill bonus, and a player B also sees a point effect where A's
                // ball was, moving at A's speed.
                if (FuryInProgress_B)
                {
                    // The position is captured before Hit because the ball may be recycled by the
                    // call.
                    var position = ballA.movementController.Position_Visual;
                    ballA.Hit();

                    if (snakeA.BallCount <= 0)
                    {
                        snakeB.AddScore(AIManager.Instance.additionalPointByKill);
                        if (snakeB.player)
                            CreatePointFx(AIManager.Instance.additionalPointByKill, position, snakeA.BaseVerticalSpeedWithModifiers);
                    }
                }
                else if ((ballB != snakeB.MainBall) || snakeA.furyController.FuryInProgress || (snakeA.BallCount > snakeB.BallCount))
                {
                    var position = ballB.movementController.Position_Visual;
                    // B loses the touched ball (what Cut removes beyond it is decided in Snake),
                    // and A grows by one.
                    snakeB.Cut(ballB);
                    snakeA.Give(1);

                    {
                        if (AIManager.Instance.boostWhenEatOtherSnake)
                            snakeA.boostController.StartBoost(AIManager.Instance.boostDuration, AIManager.Instance.boost, snakeB.BaseVerticalSpeedWithModifiers);
                    }

                    // If the cut emptied B, A may start fury, earns the kill bonus, and shows a
                    // point effect when A is the player.
                    if (snakeB.BallCount <= 0)
                    {
                        if (AIManager.Instance.startFuryWhenKillOtherSnake)
                            snakeA.furyController.StartFury(AIManager.Instance.furyDurationWhenKillOtherSnake);

                        snakeA.AddScore(AIManager.Instance.additionalPointByKill);
                        if (snakeA.player)
                            CreatePointFx(AIManager.Instance.additionalPointByKill, position, snakeB.BaseVerticalSpeedWithModifiers);
                    }
                }
            }
        }

        /// <summary>
        /// Takes a point effect from PointFxFactory and sets its position, shown value and movement
        /// speed.
        /// </summary>
        public PointFx CreatePointFx(int value, Vector2 position, float speed)
        {
            var pointFx = PointFxFactory.Instance.CreatePointFx();

            pointFx.transform.position = position;
            pointFx.value = value;
            pointFx.movement.speed = speed;

            return pointFx;
        }
    }
}
