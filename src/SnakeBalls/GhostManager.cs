using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Ghost settings. Breaking a ghost block makes the player's snake a ghost for ghostDuration
    /// seconds: its head's collider is off, so it passes through blocks, bars, ball items and
    /// other snakes. It ends early when a new run loads.
    /// </summary>
    [AddComponentMenu("SnakeBalls/GhostManager")]
    public class GhostManager : MonoBehaviour
    {
        public float StartGhostValue = 5;
        public float ghostDuration = 3;

        static GhostManager instance;
        public static GhostManager Instance { get { return instance; } }

        bool ghostInProgress;
        public bool GhostInProgress { get { return ghostInProgress; } }

        float elapsedTime;
        Ball ghostBall;

        public void StartGhost()
        {
            ghostInProgress = true;
            elapsedTime = 0;
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Debug.LogWarning("A singleton can only be instantiated once!");
                Destroy(gameObject);
            }
        }

        void OnEnable()
        {
            GameFramework.Game.onLoadGameEnd += StopGhost;
        }

        void OnDisable()
        {
            GameFramework.Game.onLoadGameEnd -= StopGhost;
        }

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        void Update()
        {
            if (!ghostInProgress)
                return;

            elapsedTime += Time.deltaTime;
            if (elapsedTime >= ghostDuration)
            {
                StopGhost();
                return;
            }

            // Kept on whichever ball leads: a ball that becomes the head switches its collider
            // back on.
            ghostBall = BallSnakeManager.Instance.PlayerSnake.MainBall;
            if (ghostBall != null)
                ghostBall.sphereCollider.enabled = false;
        }

        void StopGhost()
        {
            if (!ghostInProgress)
                return;

            ghostInProgress = false;
            if (ghostBall != null && ghostBall == BallSnakeManager.Instance.PlayerSnake.MainBall)
                ghostBall.sphereCollider.enabled = true;
            ghostBall = null;
        }
    }
}
