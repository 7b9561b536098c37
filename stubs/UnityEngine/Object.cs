// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour, with Unity's null
// (a destroyed object, or a component made with new, equals null). It draws nothing, plays no sound
// and simulates no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name = string.Empty;

        public virtual string name { get { return _name; } set { _name = value; } }

        // A component made with new, on no GameObject, has no engine object behind it: it equals null too.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed || (o is Component c && c._gameObject == null); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        /// <summary>
        /// A component made with new, on no GameObject, is == null here but Equals(null) gives
        /// false, since Equals only checks for destruction; in Unity Equals(null) is true for it as
        /// well.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && _destroyed); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>Deferred to the end of the frame, or after t seconds.</summary>
        public static void Destroy(Object obj, float t = 0f) { Engine.DeferDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            // Called on a child, this stub keeps the child's whole root object across loads; Unity
            // keeps only root objects, or components on them, this way.
            if (go != null) go.transform.root.gameObject._dontDestroy = true;
        }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }
        /// <summary>The first active one, or null.</summary>
        public static T FindObjectOfType<T>() where T : Component
        {
            foreach (T c in Engine.All<T>()) if (c.gameObject.activeInHierarchy) return c;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _template;
        internal bool _dontDestroy;
        readonly Transform _transform;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Engine.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return !_template && _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            // Unity pairs a TextMesh with a renderer.
            if (c is TextMesh && GetComponent<Renderer>() == null) AddComponent<MeshRenderer>();
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in _components)
                if (!c._destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform) Collect(child.gameObject, includeInactive, list);
        }

        public void SendMessage(string methodName, object value = null) { Engine.Send(this, methodName, value); }
        public void BroadcastMessage(string methodName, object value = null)
        {
            Engine.Send(this, methodName, value);
            foreach (Transform child in transform) child.gameObject.BroadcastMessage(methodName, value);
        }

        public static GameObject Find(string name) { return Engine.Find(name); }
        public static GameObject FindWithTag(string tag) { return Engine.FindWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return Engine.FindWithTag(tag); }
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject?.transform; } }
        public override string name
        {
            get { return _gameObject != null ? _gameObject.name : base.name; }
            set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
        }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>Called by the engine when the component's object becomes active in the hierarchy.</summary>
        internal virtual void OnActivated() { }
        /// <summary>Called on a clone: points references it keeps of its own at the clone's objects.</summary>
        internal virtual void Remap(Func<Object, Object> map) { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool _awoken;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_awoken && gameObject != null && gameObject.activeInHierarchy)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable", null);
            }
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _wait;
        internal double _resumeAt;
        internal int _frame;
        internal bool _done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { _owner = owner; _stack.Push(routine); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine._done = true; }
        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
    }
}
