/*
 * Trigger on a ball item. When a collider that carries Ball_Collider enters, the owning snake
 * receives the item's value. In versus mode the snake may also get a boost, using AIManager
 * settings. The item then goes back to its pool through Hit.
 */
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/BallItem_Collider")]
    public class BallItem_Collider : MonoBehaviour
    {
        [Header("Public References")]
        [Tooltip("REQUIRED")]
        public BallItem ballItem;


        private void OnTriggerEnter2D(Collider2D collider)
        {
            var ball_Collider = collider.GetComponent<Ball_Collider>();
            // Colliders without a Ball_Collider, such as other items, are ignored.
            if (ball_Collider == null)
                return;

            var snake = ball_Collider.ball.Snake;

            snake.Give(ballItem.Value);

            if(VersusModeManager.ModeEnabled && AIManager.Instance.boostWhenEatBallItem)
                snake.boostController.StartBoost(AIManager.Instance.boostDuration, AIManager.Instance.boost, 0);

            ballItem.Hit();
        }
    }
}
