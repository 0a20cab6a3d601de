// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (coroutines, Invoke timers) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            var method = EngineHost.FindMethod(GetType(), methodName, 0);
            if (method == null) throw new MissingMethodException(GetType().Name, methodName);
            return StartCoroutine((IEnumerator)method.Invoke(this, null), methodName);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + gameObject.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine, methodName);
            EngineHost.Coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(this, methodName);

        public void Invoke(string methodName, float time) =>
            EngineHost.Invokes.Add(new EngineHost.InvokeTimer { Owner = this, Method = methodName, At = Time.time + time });
    }

    public class YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _waitUntil;

        public WaitForSecondsRealtime(float time)
        {
            _waitUntil = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting => Time.realtimeSinceStartup < _waitUntil;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    // Derived operations (e.g. web requests) override isDone/progress; coroutines yielding one wait for isDone.
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// A plain AsyncOperation in this stub never finishes, and its progress is only ever 0 or
        /// 1. In Unity, both values come from the running native operation.
        /// </summary>
        public virtual bool isDone => false;

        public virtual float progress => isDone ? 1f : 0f;
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what its top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly string MethodName;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _waitFor;
        private float _resumeAt;
        private int _yieldFrame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            MethodName = methodName;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
            EngineHost.Coroutines.Remove(this);
        }

        // Phase: 0 frame update, 1 fixed update, 2 end of frame.
        internal bool IsReady(int phase)
        {
            if (Done) return false;
            if (_waitFor is WaitForFixedUpdate) return phase == 1;
            if (_waitFor is WaitForEndOfFrame) return phase == 2;
            if (phase != 0 || _yieldFrame >= Time.frameCount) return false;
            switch (_waitFor)
            {
                case WaitForSeconds _:
                    return Time.time >= _resumeAt;
                case Coroutine inner:
                    return inner.Done;
                case AsyncOperation operation:
                    return operation.isDone;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                default:
                    return true;
            }
        }

        internal void Advance()
        {
            while (!Done)
            {
                if (_stack.Count == 0)
                {
                    Stop();
                    return;
                }
                var top = _stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!moved)
                {
                    _stack.Pop();
                    continue;
                }
                _waitFor = top.Current;
                _yieldFrame = Time.frameCount;
                if (_waitFor is WaitForSeconds wait) _resumeAt = Time.time + wait.Seconds;
                if (_waitFor is IEnumerator inner && !(_waitFor is CustomYieldInstruction))
                {
                    _stack.Push(inner);
                    continue;
                }
                return;
            }
        }
    }
}
