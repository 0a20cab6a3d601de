using Models.Enums;
using SnakeBalls.PowerUpControllers;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Slow settings. The player's snake breaking a slow block starts slowController's sequence;
    /// while it runs the game plays in slow motion (Time.timeScale = slowTimeScale). It ends with
    /// the sequence, at game over and when a new run loads.
    /// </summary>
    [AddComponentMenu("SnakeBalls/SlowManager")]
    public class SlowManager : MonoBehaviour
    {
        public float StartSlowValue = 5;
        public float SlowDuration = 3;
        public float slowTimeScale = 0.5f;
        public SlowController slowController;

        static SlowManager instance;
        public static SlowManager Instance { get { return instance; } }

        bool slowInProgress;
        public bool SlowInProgress { get { return slowInProgress; } }

        public void NotifySlowLaunch()
        {
            slowInProgress = true;
            Time.timeScale = slowTimeScale;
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
            Block.onBlockKilled += OnBlockKilled;
            SlowController.OnSlowStop += StopSlow;
            GameFramework.Game.onGameOver += StopSlow;
            GameFramework.Game.onLoadGameEnd += StopSlow;
        }

        void OnDisable()
        {
            Block.onBlockKilled -= OnBlockKilled;
            SlowController.OnSlowStop -= StopSlow;
            GameFramework.Game.onGameOver -= StopSlow;
            GameFramework.Game.onLoadGameEnd -= StopSlow;
        }

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        void OnBlockKilled(Block block)
        {
            if (block.BlockType == BlockTypes.SlowBlock && SpecialBlocks.BrokenByPlayer(block))
                slowController.StartSlowSequence();
        }

        void StopSlow()
        {
            if (!slowInProgress)
                return;

            slowInProgress = false;
            Time.timeScale = 1;
        }
    }
}
