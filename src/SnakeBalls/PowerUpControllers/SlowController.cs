/*
 * Runs a timed slow power-up: StartSlowSequence sets the in-progress flag, tells SlowManager,
 * raises the static OnSlowStart event and hands StopSlowSequence to
 * CoroutineController.DoAfterGivenTime with SlowManager's SlowDuration. Game over clears the flag,
 * so the delayed stop then finds nothing running and does not raise OnSlowStop.
 */
using System;
using GameFramework;
using SnakeBalls.Controllers;
using UnityEngine;

namespace SnakeBalls.PowerUpControllers
{
    public class SlowController : GameBehaviour
    {
        public static event Action OnSlowStart;
        public static event Action OnSlowStop;

        private bool _slowInProgress = false;
        public bool SlowInProgress
        {
            get { return _slowInProgress; }
        }

        Coroutine _slowCoroutine = null;

        private float _slowMultiplier = 0.5f;

        public void Awake()
        {
            GameFramework.Game.onGameOver += OnGameOver;
        }

        public void OnDestroy()
        {
            GameFramework.Game.onGameOver -= OnGameOver;
        }

        void OnGameOver()
        {
            _slowInProgress = false;
        }

        public void StartSlowSequence()
        {
            _slowInProgress = true;

            SlowManager.Instance.NotifySlowLaunch();

            if (OnSlowStart != null)
            {
                OnSlowStart.Invoke();
            }

            CoroutineController.DoAfterGivenTime(SlowManager.Instance.SlowDuration, StopSlowSequence);
        }

        void StopSlowSequence()
        {
            // Skips OnSlowStop when game over has already cleared the flag before the delayed stop
            // runs.
            if (_slowInProgress == false)
            {
                return;
            }

            _slowInProgress = false;

            if (OnSlowStop != null)
            {
                OnSlowStop();
            }
        }
    }
}
