using SnakeBalls.PowerUpControllers;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Slow settings. Breaking a slow block starts slowController's sequence, during which the
    /// snakes run slower (BallSnake listens to SlowController). It is in progress from the launch
    /// until the sequence stops, the play ends or a new run loads.
    /// </summary>
    [AddComponentMenu("SnakeBalls/SlowManager")]
    public class SlowManager : MonoBehaviour
    {
        public float StartSlowValue = 5;
        public float SlowDuration = 3;
        public SlowController slowController;

        static SlowManager instance;
        public static SlowManager Instance { get { return instance; } }

        bool slowInProgress;
        public bool SlowInProgress { get { return slowInProgress; } }

        public void NotifySlowLaunch()
        {
            slowInProgress = true;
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
            SlowController.OnSlowStop += StopSlow;
            GameFramework.Game.onGameOver += StopSlow;
            GameFramework.Game.onLoadGameEnd += StopSlow;
        }

        void OnDisable()
        {
            SlowController.OnSlowStop -= StopSlow;
            GameFramework.Game.onGameOver -= StopSlow;
            GameFramework.Game.onLoadGameEnd -= StopSlow;
        }

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        void StopSlow()
        {
            slowInProgress = false;
        }
    }
}
