using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Fury settings. Fury exists while this component is enabled; breaking a fury block puts the
    /// player's snake in fury for furyDuration, and each launch restarts the wait before the next
    /// fury block may appear.
    /// </summary>
    [AddComponentMenu("SnakeBalls/FuryManager")]
    public class FuryManager : MonoBehaviour
    {
        public float furyDuration = 5;
        [Tooltip("Seconds of play without a fury block before another may spawn.")]
        public float furyOptionPeriod = 20;
        public float StartFuryValue = 5;
        public FuryOptionController furyOptionController;

        [Header("Fury colour: hue loops every loopPeriod seconds at saturation s, brightness b")]
        public float loopPeriod = 1;
        public float s = 1;
        public float b = 1;

        static FuryManager instance;
        public static FuryManager Instance { get { return instance; } }

        public static bool FuryAvailable { get { return instance != null && instance.isActiveAndEnabled; } }

        public bool FuryInProgress
        {
            get
            {
                return BallSnakeManager.Instance.PlayerSnake.furyController.FuryInProgress;
            }
        }

        public void NotifyFuryLaunch()
        {
            furyOptionController.ResetTimer();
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

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }
}
