// Stand-in for the Unity editor (UnityEditor.Events): the calls a scene's inspector sets on an event, as the host's
// scene adds them.
using System;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => Add(unityEvent, call, null);

        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => Add(unityEvent, call, null);

        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument) => Add(unityEvent, call, new object[] { argument });

        public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument) => Add(unityEvent, call, new object[] { argument });

        // The inspector only lists the methods of scene objects.
        private static void Add(UnityEventBase unityEvent, Delegate call, object[] arguments)
        {
            if (!(call.Target is Object target)) throw new ArgumentException("A persistent call needs a UnityEngine.Object target", nameof(call));
            unityEvent.PersistentCalls.Add((target, call.Method, arguments));
        }
    }
}
