/*
 * Keeps the running score of one play: OnLoadGame sets it to 0 and AddScore adds to it. Every
 * change goes through SetScore, which may raise the stored best and then fires the static
 * onScoreChange. The component is reachable through Instance from OnAwake until OnAwakeEnd.
 */
using System;
using UnityEngine;

namespace GameFramework.SimpleGame
{
    /// <summary>
    /// Score of the current play, reset on each load. The best score is kept in PlayerPrefs when
    /// saveBestScore is set, and only a higher score replaces it.
    /// </summary>
    [AddComponentMenu("GameFramework/SimpleGame/ScoreManager")]
    public class ScoreManager : GameBehaviour
    {
        /// <summary>
        /// Static, so one subscriber hears every ScoreManager; it receives no value and must read
        /// Score itself.
        /// </summary>
        public static Action onScoreChange;

        public bool saveBestScore = true;

        static ScoreManager instance;
        public static ScoreManager Instance
        {
            get
            {
                return instance;
            }
        }

        int score;

        public int Score
        {
            get { return score; }
        }

        public int BestScore
        {
            // Read from PlayerPrefs on every call, giving 0 when nothing is stored yet, even with
            // saveBestScore off.
            get { return PlayerPrefs.GetInt(BestScoreSaveKey, 0); }
        }

        public virtual string ScoreDisplay
        {
            get { return Score.ToString(); }
        }

        public virtual string BestScoreDisplay
        {
            get { return BestScore.ToString(); }
        }

        /// <summary>
        /// A subclass can return another key to keep a separate best.
        /// </summary>
        protected virtual string BestScoreSaveKey
        {
            get { return "BestScore"; }
        }

        public void AddScore(int value)
        {
            SetScore(score + value);
        }

        void SetScore(int value)
        {
            score = value;

            // Only a strictly higher score is written. With best 12 and score 10, AddScore(5)
            // stores 15, while a negative add never lowers the best.
            if (saveBestScore && score > BestScore)
            {
                PlayerPrefs.SetInt(BestScoreSaveKey, score);
            }

            if (onScoreChange != null)
            {
                onScoreChange();
            }
        }

        protected override void OnAwake()
        {
            instance = this;
        }

        protected override void OnAwakeEnd()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        protected override void OnLoadGame()
        {
            SetScore(0);
        }
    }
}
