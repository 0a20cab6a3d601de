using System.Collections.Generic;
using UnityEngine;

namespace GameFramework
{
    /// <summary>
    /// Base for components that follow the game loop. Game drives the hooks: OnAwake once (at
    /// Awake, or at the next load for a subclass that hides Awake with its own), OnLoadGame and
    /// OnLoadGameEnd on each load, OnGameStart when play starts, and OnAwakeEnd when destroyed.
    /// </summary>
    public class GameBehaviour : MonoBehaviour
    {
        internal static readonly List<GameBehaviour> Registered = new List<GameBehaviour>();

        bool _awoken;

        public Game Game
        {
            get { return Game.Instance; }
        }

        /// <summary>
        /// True during the first load of the session only.
        /// </summary>
        public bool FirstLevelStart
        {
            get { return Game.Instance.firstLevelStart; }
        }

        void Awake()
        {
            CallAwake();
        }

        void OnDestroy()
        {
            Registered.Remove(this);

            if (_awoken)
            {
                OnAwakeEnd();
            }
        }

        internal void CallAwake()
        {
            if (_awoken)
            {
                return;
            }

            _awoken = true;
            Registered.Add(this);
            OnAwake();
        }

        internal void CallLoadGame()
        {
            OnLoadGame();
        }

        internal void CallLoadGameEnd()
        {
            OnLoadGameEnd();
        }

        internal void CallGameStart()
        {
            OnGameStart();
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnAwakeEnd()
        {
        }

        protected virtual void OnLoadGame()
        {
        }

        protected virtual void OnLoadGameEnd()
        {
        }

        protected virtual void OnGameStart()
        {
        }
    }
}
