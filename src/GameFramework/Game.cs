using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// Root of the game loop. A load (Restart) runs OnLoadGame then OnLoadGameEnd on every
    /// GameBehaviour and returns to the menu; GameStart moves to play; GameOver ends the play.
    /// The first load runs at Start unless something restarted the game before.
    /// </summary>
    [AddComponentMenu("GameFramework/Game")]
    public class Game : MonoBehaviour
    {
        public static Action onGameOver;
        public static Action onLoadGameEnd;

        static Game instance;
        public static Game Instance
        {
            get
            {
                return instance;
            }
        }

        GameState state = GameState.MainMenu;
        internal bool firstLevelStart = true;

        public GameState State
        {
            get { return state; }
        }

        /// <summary>
        /// Stays true after game over, until the next load.
        /// </summary>
        public bool IsGameStarted
        {
            get { return state != GameState.MainMenu; }
        }

        public bool IsGameOver
        {
            get { return state == GameState.GameOver; }
        }

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            if (firstLevelStart)
            {
                Restart();
            }
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void Restart()
        {
            state = GameState.MainMenu;

            foreach (var behaviour in Behaviours())
            {
                behaviour.CallLoadGame();
            }

            CallManualLoadGameEnd();
            firstLevelStart = false;
        }

        /// <summary>
        /// Runs the end of a load (OnLoadGameEnd, then onLoadGameEnd) again, e.g. after a caller
        /// changed the scene set-up following Restart.
        /// </summary>
        public void CallManualLoadGameEnd()
        {
            foreach (var behaviour in Behaviours())
            {
                behaviour.CallLoadGameEnd();
            }

            if (onLoadGameEnd != null)
            {
                onLoadGameEnd();
            }
        }

        public void GameStart()
        {
            state = GameState.Playing;

            foreach (var behaviour in Behaviours())
            {
                behaviour.CallGameStart();
            }
        }

        /// <summary>
        /// Only a game in play can end; later calls in the same play do nothing.
        /// </summary>
        public void GameOver()
        {
            if (state != GameState.Playing)
            {
                return;
            }

            state = GameState.GameOver;

            if (onGameOver != null)
            {
                onGameOver();
            }
        }

        /// <summary>
        /// Awakes behaviours whose own Awake did not run the hook (a subclass declaring Awake hides
        /// it) and drops destroyed ones.
        /// </summary>
        static List<GameBehaviour> Behaviours()
        {
            foreach (var behaviour in FindObjectsOfType<GameBehaviour>())
            {
                behaviour.CallAwake();
            }

            GameBehaviour.Registered.RemoveAll(behaviour => behaviour == null);
            return new List<GameBehaviour>(GameBehaviour.Registered);
        }
    }
}
