// Stand-in for the Unity engine (UnityEngine.Events): events with runtime listeners and the calls the inspector sets
// (persistent: kept on a clone, invoked first, skipped once their target is destroyed).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _calls = new List<Delegate>();

        /// <summary>Target, method and fixed arguments (null: the event's own) of each inspector call.</summary>
        internal readonly List<(Object target, MethodInfo method, object[] arguments)> PersistentCalls = new List<(Object, MethodInfo, object[])>();

        protected void AddCall(Delegate call)
        {
            _calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            _calls.RemoveAll(c => c.Equals(call));
        }

        /// <summary>Listeners as they were when Invoke started, so a listener may add or remove others.</summary>
        protected Delegate[] Calls => _calls.ToArray();

        protected void InvokePersistent(params object[] arguments)
        {
            foreach (var (target, method, fixedArguments) in PersistentCalls.ToArray())
            {
                if (target != null) method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, fixedArguments ?? arguments, null);
            }
        }

        public void RemoveAllListeners()
        {
            _calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);

        public void RemoveListener(UnityAction call) => RemoveCall(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (var call in Calls)
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var call in Calls)
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
