using Models.Enums;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Ghost settings. The player's snake breaking a ghost block turns it into a ghost for
    /// ghostDuration seconds: its head's collider becomes a trigger, so it passes through blocks
    /// and bars instead of hitting them, while triggers such as ball items still work.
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
            Block.onBlockKilled += OnBlockKilled;
            GameFramework.Game.onLoadGameEnd += StopGhost;
        }

        void OnDisable()
        {
            Block.onBlockKilled -= OnBlockKilled;
            GameFramework.Game.onLoadGameEnd -= StopGhost;
        }

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        void OnBlockKilled(Block block)
        {
            if (block.BlockType != BlockTypes.GhostBlock || !SpecialBlocks.BrokenByPlayer(block))
                return;

            ghostInProgress = true;
            elapsedTime = 0;
            ghostBall = BallSnakeManager.Instance.PlayerSnake.MainBall;
            ghostBall.sphereCollider.isTrigger = true;
        }

        void Update()
        {
            if (!ghostInProgress)
                return;

            elapsedTime += Time.deltaTime;
            if (elapsedTime >= ghostDuration)
                StopGhost();
        }

        void StopGhost()
        {
            if (!ghostInProgress)
                return;

            ghostInProgress = false;
            // A head lost meanwhile was reset by its movement controller when reused.
            if (ghostBall != null && ghostBall == BallSnakeManager.Instance.PlayerSnake.MainBall)
                ghostBall.sphereCollider.isTrigger = false;
            ghostBall = null;
        }
    }
}
