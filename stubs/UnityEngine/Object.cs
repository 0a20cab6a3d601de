// Stand-in for the Unity engine (UnityEngine): Object (fake null, Instantiate, Destroy, Find), GameObject, Component,
// Behaviour and ScriptableObject, with a registry of live objects that EngineHost drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private int _id = ++_nextId;
        internal bool _destroyed;

        public virtual string name { get; set; }

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o._destroyed;

        public static implicit operator bool(Object exists) => Alive(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xAlive = Alive(x), yAlive = Alive(y);
            if (!xAlive || !yAlive) return !xAlive && !yAlive;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);

        public override int GetHashCode() => _id;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        #region Instantiate
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, null, null);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            if (!instantiateInWorldSpace) return (T)Clone(original, parent, null, null);
            var source = original is GameObject g ? g.transform : ((Component)(Object)original).transform;
            return (T)Clone(original, parent, source.position, source.rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, position, rotation);

        public static Object Instantiate(Object original) => Clone(original, null, null, null);

        private static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                // The copy is shallow, so lists, arrays and other reference fields are shared with
                // the original. Unity instead builds the copy of a non-GameObject asset such as a
                // ScriptableObject from its serialized data, which gives it its own lists and
                // arrays.
                var copy = (Object)original.MemberwiseClone();
                copy._id = ++_nextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(sourceObject, map);
            root.name = sourceObject.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Value is Component c && !(c is Transform)) RemapFields(c, map);
            }
            if (parent != null) root.transform.SetParent(parent, false);
            if (position.HasValue) root.transform.position = position.Value;
            if (rotation.HasValue) root.transform.rotation = rotation.Value;
            if (root.activeInHierarchy) root.Propagate(true);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source._activeSelf, null);
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            foreach (var component in source._components)
            {
                // This copies every field, including private and [NonSerialized] ones, and
                // RemapFields later replaces only some of them. Unity's Instantiate copies just
                // the serialized fields (public or [SerializeField]), so the others keep the
                // values the new instance is constructed with.
                var copy = (Component)component.MemberwiseClone();
                copy._id = ++_nextId;
                copy.gameObject = clone;
                if (copy is Transform t)
                {
                    t._children = new List<Transform>();
                    t._parent = null;
                    clone.transform = t;
                }
                if (copy is Behaviour b) b.ResetState();
                clone._components.Add(copy);
                EngineHost.Register(copy);
                map[component] = copy;
            }
            foreach (var child in source.transform._children)
            {
                var childClone = CloneTree(child.gameObject, map);
                childClone.transform._parent = clone.transform;
                clone.transform._children.Add(childClone.transform);
            }
            return clone;
        }

        private static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (var type = c.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(c);
                    if (value == null || value is string) continue;
                    if (value is Delegate)
                        field.SetValue(c, null);
                    else if (value is Object o)
                        field.SetValue(c, map.TryGetValue(o, out var mapped) ? mapped : o);
                    else
                        field.SetValue(c, CopyValue(value, map));
                }
            }
        }

        // Lists and arrays get new copies, [Serializable] classes are copied deeply and events keep only their persistent
        // calls, as Unity's serialization-based copy does; references into the cloned hierarchy point at the clones.
        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            var type = value.GetType();
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (type.IsValueType || value is string || value is Delegate) return value;
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyElement(copy.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(CopyElement(item, map));
                return list;
            }
            if (value is Events.UnityEventBase unityEvent)
            {
                var copy = (Events.UnityEventBase)Activator.CreateInstance(type);
                foreach (var (target, method, arguments) in unityEvent.PersistentCalls) copy.PersistentCalls.Add(((Object)CopyElement(target, map), method, arguments));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = Activator.CreateInstance(type);
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var fieldValue = field.GetValue(value);
                        if (!field.IsDefined(typeof(NonSerializedAttribute), false)) field.SetValue(copy, fieldValue == null ? null : CopyValue(fieldValue, map));
                    }
                }
                return copy;
            }
            return value;
        }

        private static object CopyElement(object item, Dictionary<Object, Object> map) => item is Object o ? (map.TryGetValue(o, out var m) ? m : o) : item == null ? null : CopyValue(item, map);
        #endregion

        #region Destroy and find
        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!Alive(obj)) return;
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Alive(obj)) return;
            if (obj is GameObject go)
            {
                go.DestroyTree(true);
            }
            else if (obj is Transform t)
            {
                // Destroying a Transform here destroys its whole GameObject. Unity refuses to
                // destroy a Transform component and logs an error instead.
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                c.gameObject._components.Remove(c);
                c.DestroyComponent();
            }
            else
            {
                obj._destroyed = true;
            }
        }

        /// <summary>
        /// The body is empty here. In Unity this keeps the target alive when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in EngineHost.Objects)
            {
                if (!Alive(go) || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go._components.Where(type.IsInstanceOfType));
            }
            return found.ToArray();
        }
        #endregion
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true, typeof(Transform))
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true, components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform))
        {
            foreach (var type in components.Where(t => t != typeof(Transform) && t != typeof(RectTransform))) AddComponent(type);
        }

        internal GameObject(string name, bool active, Type transformType)
        {
            this.name = name;
            _activeSelf = active;
            EngineHost.Objects.Add(this);
            if (transformType == null) return;
            transform = (Transform)Activator.CreateInstance(transformType);
            transform.gameObject = this;
            _components.Add(transform);
        }

        public Transform transform { get; internal set; }

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted here. Unity throws when the tag is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for anything
        /// else.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Propagate(!was);
        }

        // Calls Awake/OnEnable (or OnDisable) down the hierarchy after its active state in the hierarchy changed.
        internal void Propagate(bool active)
        {
            foreach (var component in _components.ToArray())
            {
                if (component.gameObject == this && activeInHierarchy == active) component.OnHierarchyActive(active);
            }
            foreach (var child in transform._children.ToArray())
            {
                if (child.gameObject._activeSelf) child.gameObject.Propagate(active);
            }
        }

        internal void DestroyTree(bool detach)
        {
            foreach (var child in transform._children.ToArray()) child.gameObject.DestroyTree(false);
            foreach (var component in _components.ToArray()) component.DestroyComponent();
            if (detach && transform._parent != null) transform._parent._children.RemoveAll(t => ReferenceEquals(t, transform));
            EngineHost.Objects.RemoveAll(o => ReferenceEquals(o, this));
            _destroyed = true;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split('/');
                foreach (var root in EngineHost.Objects.Where(o => o.transform.parent == null && o.name == parts[0] && o.activeInHierarchy))
                {
                    var found = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return EngineHost.Objects.FirstOrDefault(o => Alive(o) && o.name == name && o.activeInHierarchy);
        }

        #region Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var type in new[] { required.m_Type0, required.m_Type1 })
                {
                    if (type != null && GetComponent(type) == null) AddComponent(type);
                }
            }
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (transform is RectTransform || componentType == typeof(Transform)) return transform;
                return ReplaceTransform();
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            _components.Add(component);
            EngineHost.Register(component);
            if (activeInHierarchy) component.OnHierarchyActive(true);
            return component;
        }

        private RectTransform ReplaceTransform()
        {
            var old = transform;
            var rect = new RectTransform { gameObject = this, _parent = old._parent, _children = old._children, _localPosition = old._localPosition, _localRotation = old._localRotation, _localScale = old._localScale };
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rect;
            foreach (var child in rect._children) child._parent = rect;
            _components[0] = rect;
            transform = rect;
            old._destroyed = true;
            return rect;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c) && Alive(c));

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public Component[] GetComponents(Type type) => _components.Where(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(_components.OfType<T>());
            foreach (var child in transform._children) child.gameObject.CollectInChildren(found, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t._parent)
            {
                var component = t.gameObject.GetComponent<T>();
                if (component != null && t.gameObject.activeInHierarchy) return component;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in _components.OfType<MonoBehaviour>().ToArray())
            {
                EngineHost.Send(component, methodName, value == null ? Array.Empty<object>() : new[] { value });
            }
        }
        #endregion
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);

        internal virtual void OnHierarchyActive(bool active)
        {
        }

        internal virtual void DestroyComponent()
        {
            _destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool _awoken;
        internal bool _started;
        internal bool _onEnableCalled;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!Alive(this) || !gameObject.activeInHierarchy) return;
                if (value) Activate();
                else if (_onEnableCalled)
                {
                    _onEnableCalled = false;
                    EngineHost.Send(this, "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;

        internal void ResetState()
        {
            _awoken = _started = _onEnableCalled = false;
        }

        internal override void OnHierarchyActive(bool active)
        {
            if (active) Activate();
            else Deactivate();
        }

        internal void Activate()
        {
            if (!_awoken)
            {
                _awoken = true;
                EngineHost.Send(this, "Awake");
            }
            if (_enabled && !_onEnableCalled && Alive(this) && gameObject.activeInHierarchy)
            {
                _onEnableCalled = true;
                EngineHost.Send(this, "OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (_onEnableCalled)
            {
                _onEnableCalled = false;
                EngineHost.Send(this, "OnDisable");
            }
            EngineHost.StopCoroutines(this, null);
        }

        internal override void DestroyComponent()
        {
            if (_destroyed) return;
            Deactivate();
            if (_awoken) EngineHost.Send(this, "OnDestroy");
            EngineHost.CancelInvokes(this, null);
            base.DestroyComponent();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            EngineHost.Send(instance, "Awake");
            EngineHost.Send(instance, "OnEnable");
            return instance;
        }
    }
}
