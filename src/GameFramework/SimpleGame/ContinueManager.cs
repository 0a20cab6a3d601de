using System;
using UnityEngine;

namespace GameFramework.SimpleGame
{
    /// <summary>
    /// Turns a game over into a confirmed one: confirmDelay seconds after game over it raises
    /// onGameOverConfirmed and, if no listener has reloaded the game, restarts it.
    /// </summary>
    [AddComponentMenu("GameFramework/SimpleGame/ContinueManager")]
    public class ContinueManager : GameBehaviour
    {
        public static Action onGameOverConfirmed;

        public float confirmDelay = 1f;

        /// <summary>
        /// Continues taken in the current play; reset on each load.
        /// </summary>
        public int continueUsedThisPlay;

        static ContinueManager instance;
        public static ContinueManager Instance
        {
            get
            {
                return instance;
            }
        }

        public void NotifyGameOverConfirmed()
        {
            if (onGameOverConfirmed != null)
            {
                onGameOverConfirmed();
            }

            if (Game.IsGameOver)
            {
                Game.Restart();
            }
        }

        protected override void OnAwake()
        {
            instance = this;
            Game.onGameOver += OnGameOver;
        }

        protected override void OnAwakeEnd()
        {
            if (instance == this)
            {
                instance = null;
            }
            Game.onGameOver -= OnGameOver;
        }

        protected override void OnLoadGame()
        {
            continueUsedThisPlay = 0;
        }

        void OnGameOver()
        {
            Invoke("ConfirmGameOver", confirmDelay);
        }

        /// <summary>
        /// A load during the delay (e.g. a challenge leaving) makes the pending confirmation moot.
        /// </summary>
        void ConfirmGameOver()
        {
            if (Game.IsGameOver)
            {
                NotifyGameOverConfirmed();
            }
        }
    }
}
