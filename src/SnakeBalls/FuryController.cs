/*
 * Runs a timed fury state. StartFury begins it, using either FuryManager's duration or a given
 * one. Update adds up frame time and calls StopFury once that duration is reached. The two
 * callbacks fire only on real start and stop transitions. Loading a game resets the state, and
 * load end calls StopFury, which only fires onFuryStop if fury was started again after that reset.
 */
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/FuryController")]
    public class FuryController : GameFramework.GameBehaviour
    {
        public bool FuryInProgress { get { return furyInProgress; } }

        public System.Action onFuryStart;
        public System.Action onFuryStop;

        bool furyInProgress = false;
        float elapsedTime = 0;
        float furyDuration;

        public void StartFury() { StartFury(FuryManager.Instance.furyDuration); }
        public void StartFury(float duration)
        {
            if (furyInProgress)
            {
                // A second start extends the fury instead of restarting it, because elapsedTime is
                // kept. For example, 3s into a 5s fury, StartFury(4) keeps 5, so 2s remain.
                furyDuration = Mathf.Max(furyDuration, duration);
                return;
            }

            furyDuration = duration;
            FuryManager.Instance.NotifyFuryLaunch();
            furyInProgress = true;
            elapsedTime = 0.0f;

            if (onFuryStart != null)
                onFuryStart();
        }
        public void StopFury()
        {
            if (!furyInProgress)
                return;

            furyInProgress = false;

            if (onFuryStop != null)
                onFuryStop();
        }

        protected override void OnLoadGame()
        {
            elapsedTime = 0.0f;
            furyInProgress = false;
        }
        protected override void OnLoadGameEnd()
        {
            StopFury();
        }

        void Update()
        {
            if (furyInProgress)
            {
                elapsedTime += Time.deltaTime;

                if (elapsedTime >= furyDuration)
                    StopFury();
            }
        }
    }
}
