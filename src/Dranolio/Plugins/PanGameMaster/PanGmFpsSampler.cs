using System;
using System.Collections;
using Dranolio.Plugins.PanCoroutine;
using UnityEngine;

namespace Dranolio.Plugins.PanGameMaster
{
    /// <summary>
    /// Measures the frame rate from the real (unscaled) frame times.
    /// </summary>
    public class PanGmFpsSampler
    {
        /// <summary>
        /// Takes sampleCount readings, sampleRate per second; each reading is the frames per second
        /// over its window. onComplete gets the average reading.
        /// </summary>
        public void TakeSample(int sampleCount, int sampleRate, Action<float> onComplete)
        {
            SampleRoutine(sampleCount, sampleRate, onComplete).StartCoroutine();
        }

        private static IEnumerator SampleRoutine(int sampleCount, int sampleRate, Action<float> onComplete)
        {
            var window = 1f / sampleRate;
            var total = 0f;
            for (var i = 0; i < sampleCount; i++)
            {
                var frames = 0;
                var elapsed = 0f;
                while (elapsed < window)
                {
                    yield return null;
                    elapsed += Time.unscaledDeltaTime;
                    frames++;
                }

                total += frames / elapsed;
            }

            onComplete(total / sampleCount);
        }
    }
}
