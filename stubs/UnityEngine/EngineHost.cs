// Stand-in for the Unity engine (UnityEngine): the player loop. Not Unity API - the host program and tests drive frames,
// collisions and application events through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Rigidbody2D> Bodies = new List<Rigidbody2D>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeTimer> Invokes = new List<InvokeTimer>();
        private static readonly List<(Object target, float at)> PendingDestroys = new List<(Object, float)>();
        private static readonly List<Task> AsyncWork = new List<Task>();
        internal static readonly List<Action> NextFrame = new List<Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> MethodCache = new Dictionary<(Type, string, int), MethodInfo>();
        private static float _fixedAccumulator;
        internal static bool InFixedStep;

        internal sealed class InvokeTimer
        {
            public MonoBehaviour Owner;
            public string Method;
            public float At;
        }

        /// <summary>One frame of Unity's player loop.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            var later = NextFrame.ToArray();
            NextFrame.Clear();
            foreach (var action in later)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            foreach (var b in Live())
            {
                if (!b._started && b._awoken && b.isActiveAndEnabled)
                {
                    b._started = true;
                    Send(b, "Start");
                }
            }

            _fixedAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                InFixedStep = true;
                Call("FixedUpdate");
                foreach (var body in Bodies.ToArray().Where(Object.Alive)) body.Step(Time.fixedDeltaTime);
                RunCoroutines(1);
                InFixedStep = false;
            }

            Call("Update");
            RunCoroutines(0);
            foreach (var timer in Invokes.ToArray())
            {
                if (!Invokes.Contains(timer) || Time.time < timer.At) continue;
                if (!Object.Alive(timer.Owner))
                {
                    Invokes.Remove(timer);
                    continue;
                }
                Invokes.Remove(timer);
                Send(timer.Owner, timer.Method);
            }
            Call("LateUpdate");
            RunCoroutines(2);

            foreach (var pending in PendingDestroys.ToArray())
            {
                if (Time.time < pending.at) continue;
                PendingDestroys.Remove(pending);
                Object.DestroyNow(pending.target);
            }
            Behaviours.RemoveAll(b => !Object.Alive(b));
            Bodies.RemoveAll(b => !Object.Alive(b));
            Input.EndFrame();
        }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) Frame(deltaTime);
        }

        /// <summary>Runs frames until the condition holds (checked before each frame); sleeps a little per frame while
        /// tracked real work (HTTP) is in flight.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 600, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                lock (AsyncWork)
                {
                    AsyncWork.RemoveAll(t => t.IsCompleted);
                }
                if (AsyncWork.Count > 0) Thread.Sleep(5);
                Frame(deltaTime);
            }
            return condition();
        }

        /// <summary>Registers real asynchronous work (e.g. an HTTP request) so RunUntil waits for it in real time.</summary>
        public static void TrackAsync(Task task)
        {
            lock (AsyncWork)
            {
                AsyncWork.Add(task);
            }
        }

        public static void Reset()
        {
            foreach (var go in Objects.ToArray())
            {
                if (go.transform != null && go.transform.parent == null) Object.DestroyNow(go);
            }
            Objects.Clear();
            Behaviours.Clear();
            Bodies.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            PendingDestroys.Clear();
            NextFrame.Clear();
            _fixedAccumulator = 0f;
            Time.ResetTime();
            Input.ResetInput();
            Screen.ResetScreen();
            Application.ResetApplication();
            Camera.main = null;
            Debug.Logs.Clear();
        }

        /// <summary>The host's physics: a contact between two colliders (none while either is disabled or inactive).</summary>
        public static void Collide(Collider2D a, Collider2D b)
        {
            // No Rigidbody2D is needed on either side here, unlike Unity, where a contact only
            // happens when at least one of the objects has one.
            if (!a.isActiveAndEnabled || !b.isActiveAndEnabled) return;
            bool trigger = a.isTrigger || b.isTrigger;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!Object.Alive(self)) continue;
                object argument = trigger ? other : new Collision2D(other);
                foreach (var behaviour in self.gameObject.GetComponents<MonoBehaviour>())
                {
                    // Only the Enter messages exist here, and only enabled behaviours on active
                    // objects get them. Unity's physics also sends Stay and Exit, and sends these
                    // messages to disabled MonoBehaviours as well.
                    if (behaviour.isActiveAndEnabled) Send(behaviour, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", argument);
                }
            }
        }

        /// <summary>
        /// The host's pointer: a finger dragging over the object by delta, in even steps one frame apart, as the event
        /// system passes it to the object's enabled handlers (begin, drag each frame, end).
        /// </summary>
        public static void Drag(GameObject target, Vector2 delta, int frames = 10)
        {
            var eventData = new EventSystems.PointerEventData(EventSystems.EventSystem.current) { delta = delta / frames };
            foreach (var handler in Handlers<EventSystems.IBeginDragHandler>(target)) handler.OnBeginDrag(eventData);
            for (var i = 0; i < frames; i++)
            {
                foreach (var handler in Handlers<EventSystems.IDragHandler>(target)) handler.OnDrag(eventData);
                Frame();
            }
            foreach (var handler in Handlers<EventSystems.IEndDragHandler>(target)) handler.OnEndDrag(eventData);
        }

        private static IEnumerable<T> Handlers<T>(GameObject target) => target.GetComponents<T>().Where(h => h is Behaviour b && b.isActiveAndEnabled);

        public static void SendApplicationPause(bool paused) => Call("OnApplicationPause", paused);

        #region Internals
        private static MonoBehaviour[] Live() => Behaviours.Where(Object.Alive).ToArray();

        private static void Call(string method, params object[] args)
        {
            foreach (var b in Live())
            {
                if (Object.Alive(b) && b.isActiveAndEnabled && (b._started || method.StartsWith("OnApplication")))
                {
                    Send(b, method, args);
                }
            }
        }

        private static void RunCoroutines(int phase)
        {
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (!Object.Alive(coroutine.Owner)) coroutine.Stop();
                else if (coroutine.IsReady(phase)) coroutine.Advance();
            }
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour) Behaviours.Add(behaviour);
            if (component is Rigidbody2D body) Bodies.Add(body);
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (!PendingDestroys.Exists(p => ReferenceEquals(p.target, target))) PendingDestroys.Add((target, Time.time + delay));
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (var coroutine in Coroutines.ToArray())
            {
                if (coroutine.Owner == owner && (methodName == null || coroutine.MethodName == methodName)) coroutine.Stop();
            }
        }

        internal static void StopCoroutines(Behaviour owner, string methodName)
        {
            if (owner is MonoBehaviour behaviour) StopCoroutines(behaviour, methodName);
        }

        internal static void CancelInvokes(Behaviour owner, string methodName) =>
            Invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (methodName == null || i.Method == methodName));

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (MethodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount);
            }
            return MethodCache[key] = found;
        }

        /// <summary>Calls a Unity message (Awake, Update, OnTriggerEnter2D...) if the object defines it; an exception is
        /// logged and does not stop the caller, as in Unity.</summary>
        internal static void Send(object target, string method, params object[] args)
        {
            var info = FindMethod(target.GetType(), method, args.Length);
            if (info == null && args.Length == 1) info = FindMethod(target.GetType(), method, 0);
            if (info == null) return;
            try
            {
                var result = info.Invoke(target, info.GetParameters().Length == 0 ? null : args);
                if (result is System.Collections.IEnumerator routine && target is MonoBehaviour behaviour) behaviour.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
        #endregion
    }
}
