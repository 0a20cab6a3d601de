// Stand-in helper for the Unity engine stand-ins (not Unity API): runs an action on a later frame, for stand-ins whose
// Unity counterpart answers asynchronously (video prepare, billing store). A hidden object pumps it from EngineHost frames.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    internal class LaterFrame : MonoBehaviour
    {
        private static LaterFrame _runner;

        private readonly List<KeyValuePair<int, Action>> _queue = new List<KeyValuePair<int, Action>>();

        internal static void Run(Action action)
        {
            if (_runner == null)
            {
                var runnerObject = new GameObject("StandInLaterFrame");
                DontDestroyOnLoad(runnerObject);
                _runner = runnerObject.AddComponent<LaterFrame>();
            }
            _runner._queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        private void Update()
        {
            var due = _queue.FindAll(entry => entry.Key < Time.frameCount);
            _queue.RemoveAll(entry => entry.Key < Time.frameCount);
            foreach (var entry in due)
            {
                entry.Value();
            }
        }
    }
}
