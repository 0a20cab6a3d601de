/*
 * Holds the AI and fight tuning that other classes read through Instance, and decides through
 * CanSpawnAI whether an AI snake may appear. ComputeSnakeScore picks an AI snake's score around
 * the player's. Spawn points add and remove themselves with Register and Unregister, and on each
 * onLoadGameEnd every point still listed is recycled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// Tuning of the computer snakes and of snake-versus-snake fights. AI snakes only spawn while
    /// a versus run is being played; the spawn points still waiting are recycled when a new run
    /// loads.
    /// </summary>
    [AddComponentMenu("SnakeBalls/AIManager")]
    public class AIManager : MonoBehaviour
    {
        [Header("Spawn")]
        public float aiSpawnPointTriggerOffsetFromTopY = 0;
        public float aiSpawnPointTriggerOffsetFromBottomY = 2;
        public float aiBallCountScale = 1;
        public int aiMinBallCount = 3;
        public int aiMaxBallCount = 30;
        [Tooltip("A snake spawned ahead gets the player's score plus this much; one spawned behind, minus it.")]
        public int aiScoreOffsetMin = 5;
        /// <summary>
        /// Inclusive, because ComputeSnakeScore adds one before calling the exclusive-max
        /// Random.Range.
        /// </summary>
        public int aiScoreOffsetMax = 20;

        [Header("Fight")]
        public int additionalPointByKill = 10;
        public bool startFuryWhenKillOtherSnake = true;
        public float furyDurationWhenKillOtherSnake = 3;

        [Header("Boost")]
        public bool boostWhenEatBallItem = true;
        public bool boostWhenEatOtherSnake = true;
        public float boost = 2;
        public float boostDuration = 0.5f;

        static AIManager instance;
        public static AIManager Instance { get { return instance; } }

        readonly List<AISpawnPoint> spawnPoints = new List<AISpawnPoint>();

        public bool CanSpawnAI
        {
            get
            {
                // All three must hold: versus mode on, a game started, and that game not over.
                return VersusModeManager.ModeEnabled && GameFramework.Game.Instance.IsGameStarted && !GameFramework.Game.Instance.IsGameOver;
            }
        }

        public int ComputeSnakeScore(int playerSnakeScore, bool bottom)
        {
            int offset = Random.Range(aiScoreOffsetMin, aiScoreOffsetMax + 1);
            // With player score 12 and offset 8, an AI snake on top gets 20 and one at the bottom
            // gets 4; an offset of 15 at the bottom gives 0, not -3.
            return bottom ? Mathf.Max(0, playerSnakeScore - offset) : playerSnakeScore + offset;
        }

        public void Register(AISpawnPoint point)
        {
            // Duplicates are allowed; Unregister removes only the first matching entry.
            spawnPoints.Add(point);
        }

        public void Unregister(AISpawnPoint point)
        {
            spawnPoints.Remove(point);
        }

        void Awake()
        {
            // The first AIManager keeps Instance. A later one destroys its whole GameObject, and
            // its own OnDestroy leaves Instance alone because it never held it.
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
            // Subscribed only while enabled, so a disabled manager recycles nothing on load.
            GameFramework.Game.onLoadGameEnd += OnLoadGameEnd;
        }

        void OnDisable()
        {
            GameFramework.Game.onLoadGameEnd -= OnLoadGameEnd;
        }

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        void OnLoadGameEnd()
        {
            // Backwards: recycling a point unregisters it from this list.
            for (int i = spawnPoints.Count - 1; i >= 0; --i)
                spawnPoints[i].DestroyPoolInstance();
        }
    }
}
