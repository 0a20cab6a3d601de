using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dranolio.Plugins.PanCoroutine
{
    /// <summary>
    /// Runs coroutines and delayed actions for code that is not a MonoBehaviour, on a hidden object
    /// it creates on first use and keeps across scenes. One coroutine runs per key: starting a key
    /// that is running is ignored, unless overrideIfExists stops the running one first. An
    /// enumerator started without a key always runs; with overrideIfExists it is keyed by its
    /// iterator method, so it replaces a running one of the same routine. Delayed actions without
    /// a key all run. onFinished gets true when the coroutine was stopped and false
    /// when it ran to its end.
    /// </summary>
    public static class CoroutineController
    {
        private class CoroutineRunner : MonoBehaviour
        {
        }

        private class Entry
        {
            public string Key;
            public IEnumerator Routine;
            public Action<bool> OnFinished;
            public bool Stopped;
        }

        private static CoroutineRunner _runner;
        private static readonly List<Entry> _entries = new List<Entry>();

        private static CoroutineRunner Runner
        {
            get
            {
                // A destroyed runner compares equal to null; it is made again, and the coroutines
                // it ran are gone with it.
                if (_runner == null)
                {
                    _entries.Clear();
                    var runnerObject = new GameObject(nameof(CoroutineController));
                    UnityEngine.Object.DontDestroyOnLoad(runnerObject);
                    _runner = runnerObject.AddComponent<CoroutineRunner>();
                }

                return _runner;
            }
        }

        public static void StartCoroutine(IEnumerator iEnumerator, bool overrideIfExists = false,
            Action<bool> onFinished = null)
        {
            StartCoroutine(iEnumerator, overrideIfExists ? iEnumerator.GetType().FullName : null, overrideIfExists, onFinished);
        }

        public static void StartCoroutine(IEnumerator iEnumerator, string key, bool overrideIfExists = false,
            Action<bool> onFinished = null)
        {
            var runner = Runner;
            var existing = key == null ? null : _entries.Find(entry => entry.Key == key);
            if (existing != null)
            {
                if (!overrideIfExists)
                {
                    return;
                }

                Stop(existing);
            }

            var started = new Entry {Key = key, Routine = iEnumerator, OnFinished = onFinished};
            _entries.Add(started);
            runner.StartCoroutine(Run(started));
        }

        public static void StopCoroutine(IEnumerator iEnumerator)
        {
            var entry = _entries.Find(e => e.Routine == iEnumerator);
            if (entry != null)
            {
                Stop(entry);
            }
        }

        public static void StopCoroutine(string key)
        {
            var entry = _entries.Find(e => e.Key == key);
            if (entry != null)
            {
                Stop(entry);
            }
        }

        public static void DoAfterFixedUpdate(Action action, string key = null, bool overrideIfExists = false)
        {
            StartCoroutine(AfterFixedUpdate(action), key, overrideIfExists);
        }

        /// <summary>
        /// realtime waits in unscaled time, so the action also fires while Time.timeScale is 0.
        /// </summary>
        public static void DoAfterGivenTime(float time, Action action, string key = null, bool realtime = false)
        {
            StartCoroutine(AfterGivenTime(time, action, realtime), key);
        }

        /// <summary>
        /// Tests the predicate at once and then once a frame; the action runs the first time it
        /// holds.
        /// </summary>
        public static void DoAfterCondition(Func<bool> predicate, Action action, string key = null)
        {
            StartCoroutine(AfterCondition(predicate, action), key);
        }

        private static void Stop(Entry entry)
        {
            entry.Stopped = true;
            _entries.Remove(entry);
            entry.OnFinished?.Invoke(true);
        }

        /// <summary>
        /// Steps the routine itself, so a stop (even one made by the routine) ends it before its
        /// next step.
        /// </summary>
        private static IEnumerator Run(Entry entry)
        {
            while (!entry.Stopped && entry.Routine.MoveNext())
            {
                if (entry.Stopped)
                {
                    yield break;
                }

                yield return entry.Routine.Current;
            }

            if (entry.Stopped)
            {
                yield break;
            }

            _entries.Remove(entry);
            entry.OnFinished?.Invoke(false);
        }

        private static IEnumerator AfterFixedUpdate(Action action)
        {
            yield return new WaitForFixedUpdate();
            action();
        }

        private static IEnumerator AfterGivenTime(float time, Action action, bool realtime)
        {
            if (realtime)
            {
                yield return new WaitForSecondsRealtime(time);
            }
            else
            {
                yield return new WaitForSeconds(time);
            }

            action();
        }

        private static IEnumerator AfterCondition(Func<bool> predicate, Action action)
        {
            while (!predicate())
            {
                yield return null;
            }

            action();
        }
    }
}
