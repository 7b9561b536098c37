// Host side of the Unity engine stand-in: one static world of GameObjects, scene and prefab
// registration, frames of 1/60 s of game time, coroutines, Invoke timers, messages by name and
// deferred Destroy. It draws nothing, plays no sound and simulates no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> _prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Component> _pending = new List<Component>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<(Component owner, double at, Action action)> _timers = new List<(Component, double, Action)>();
        static readonly List<(Object obj, double at)> _destroyQueue = new List<(Object, double)>();
        static int _suspend;
        static bool _buildingTemplate;
        static bool _mousePending;
        static AsyncOperation _asyncLoad;
        internal static bool _quitCancelled;

        internal static double time;
        internal static int frameCount;
        internal static bool mouseDown;
        internal static Touch[] touches = new Touch[0];

        /// <summary>Where the engine's log lines go.</summary>
        public static Action<string> Output = Console.WriteLine;
        /// <summary>The host's part of each frame, after Update: what physics and the player would do.</summary>
        public static Action OnFrame;
        /// <summary>The scene loaded last.</summary>
        public static string LoadedScene { get; private set; }
        /// <summary>True once Application.Quit went through without being cancelled.</summary>
        public static bool HasQuit { get; private set; }

        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }
        public static void RegisterPrefab(string path, Func<GameObject> build) { _prefabBuilders[path] = build; }

        /// <summary>Empties the world and the clock; registrations stay.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            _objects.Clear(); _pending.Clear(); _coroutines.Clear(); _timers.Clear(); _destroyQueue.Clear(); _prefabs.Clear();
            _suspend = 0; _asyncLoad = null; time = 0; frameCount = 0; HasQuit = false; LoadedScene = null;
            mouseDown = _mousePending = false; touches = new Touch[0];
            PlayerPrefs.Unload();
        }

        public static void LoadScene(string name)
        {
            if (!_scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
                return;
            }
            foreach (GameObject go in _objects.ToArray())
                if (!go._destroyed && go.transform.parent == null && !go._dontDestroy) DestroyNow(go);
            LoadedScene = name;
            _suspend++;
            try { build(); } finally { EndBuild(); }
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            _asyncLoad = new AsyncOperation { _scene = name };
            return _asyncLoad;
        }

        /// <summary>A mouse click: GetMouseButtonDown(0) is true during the next frame.</summary>
        public static void PressMouse() { _mousePending = true; }
        public static void SetTouches(params Touch[] list) { touches = list; }

        public static IEnumerable<GameObject> Objects { get { return _objects.ToArray(); } }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !HasQuit; i++) Step();
        }

        /// <summary>One frame: Start, Update, coroutines, timers, OnGUI, then deferred destroys.</summary>
        public static void Step()
        {
            frameCount++;
            time += FrameTime;
            mouseDown = _mousePending;
            _mousePending = false;

            if (_asyncLoad != null && _asyncLoad.allowSceneActivation)
            {
                AsyncOperation op = _asyncLoad;
                _asyncLoad = null;
                LoadScene(op._scene);
                op.isDone = true;
            }

            foreach (MonoBehaviour mb in Behaviours())
                if (!mb._started && mb._awoken && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb._started = true;
                    if (Send(mb, "Start", null) is IEnumerator routine) StartCoroutine(mb, routine);
                }

            // Only Update is sent here. Unity also calls LateUpdate each frame and FixedUpdate
            // each physics step, which this stub never sends.
            foreach (MonoBehaviour mb in Behaviours())
                if (Live(mb)) Send(mb, "Update", null);
            OnFrame?.Invoke();

            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._done || c._owner._destroyed) { _coroutines.Remove(c); continue; }
                if (c._frame == frameCount || !c._owner.gameObject.activeInHierarchy || !Ready(c)) continue;
                Advance(c);
            }

            foreach (var t in _timers.ToArray())
                if (t.at <= time + 1e-6)
                {
                    _timers.Remove(t);
                    if (ReferenceEquals(t.owner, null) || !t.owner._destroyed) t.action();
                }

            // OnGUI is sent once per frame here, while Unity calls it once per GUI event, often
            // more than once a frame.
            foreach (MonoBehaviour mb in Behaviours())
                if (Live(mb)) Send(mb, "OnGUI", null);

            foreach (var d in _destroyQueue.ToArray())
                if (d.at <= time + 1e-6)
                {
                    _destroyQueue.Remove(d);
                    DestroyNow(d.obj);
                }
            mouseDown = false;
        }

        static bool Live(MonoBehaviour mb) { return !mb._destroyed && mb._started && mb.enabled && mb.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in _objects.ToArray())
                foreach (Component c in go._components.ToArray())
                    if (c is MonoBehaviour mb) list.Add(mb);
            return list;
        }

        /// <summary>Sends a message to every script, active or not (OnApplicationQuit and the like).</summary>
        public static void SendToAll(string methodName, object value = null)
        {
            foreach (MonoBehaviour mb in Behaviours()) if (!mb._destroyed) Send(mb, methodName, value);
        }

        internal static void Quit()
        {
            _quitCancelled = false;
            SendToAll("OnApplicationQuit");
            if (_quitCancelled) return;
            PlayerPrefs.Save();
            HasQuit = true;
        }

        // ---- registration and lifecycle ----

        internal static void Register(GameObject go)
        {
            if (_buildingTemplate) go._template = true;
            else _objects.Add(go);
        }

        internal static void Added(Component c)
        {
            if (c.gameObject._template) return;
            if (_suspend > 0) { _pending.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Activate(c);
        }

        static void EndBuild()
        {
            if (--_suspend > 0) return;
            Component[] list = _pending.ToArray();
            _pending.Clear();
            foreach (Component c in list)
                if (!c._destroyed && c.gameObject.activeInHierarchy) Activate(c);
        }

        static void Activate(Component c)
        {
            c.OnActivated();
            if (c is Behaviour b)
            {
                if (!b._awoken)
                {
                    b._awoken = true;
                    Send(b, "Awake", null);
                    if (!b._destroyed && b.enabled) Send(b, "OnEnable", null);
                }
                else if (b.enabled) Send(b, "OnEnable", null);
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go._template || _suspend > 0) return;
            foreach (Component c in go._components.ToArray())
            {
                if (c._destroyed) continue;
                if (nowActive) Activate(c);
                else if (c is Behaviour b && b._awoken)
                {
                    if (b.enabled) Send(b, "OnDisable", null);
                    if (b is MonoBehaviour mb) StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform)
                if (child.gameObject._activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        // ---- destroy ----

        internal static void DeferDestroy(Object obj, float t)
        {
            if (obj != null) _destroyQueue.Add((obj, time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                Transform parent = go.transform.parent;
                DestroyTree(go);
                if (parent != null) parent._children.Remove(go.transform);
            }
            else if (obj is Component c && !(c is Transform)) DestroyComponent(c);
            else obj._destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform) DestroyTree(child.gameObject);
            foreach (Component c in go._components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
            go.transform._destroyed = true;
            go._destroyed = true;
            _objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c._destroyed) return;
            if (c is Behaviour b && b._awoken)
            {
                if (b.enabled && c.gameObject.activeInHierarchy) Send(b, "OnDisable", null);
                Send(b, "OnDestroy", null);
            }
            c._destroyed = true;
            c.gameObject._components.Remove(c);
        }

        // ---- messages ----

        internal static void Send(GameObject go, string methodName, object value)
        {
            foreach (Component c in go._components.ToArray())
                if (c is MonoBehaviour && !c._destroyed) Send(c, methodName, value);
        }

        /// <summary>Calls a method by name on one component, private ones included; exceptions are logged.</summary>
        internal static object Send(Component c, string methodName, object value)
        {
            MethodInfo m = FindMethod(c.GetType(), methodName);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { value };
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                Debug.LogError(inner.GetType().Name + ": " + inner.Message + " in " + c.GetType().Name + "." + methodName + "\n" + inner.StackTrace);
                return null;
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsAbstract) { m = mi; break; }
            _methods[(type, name)] = m;
            return m;
        }

        // ---- coroutines and timers ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in _coroutines) if (c._owner == (object)owner) c._done = true;
        }

        static bool Ready(Coroutine c)
        {
            switch (c._wait)
            {
                case WaitForSeconds _: return time + 1e-6 >= c._resumeAt;
                case WWW www: www.Wait(); return true;
                case AsyncOperation op: return op.isDone;
                case Coroutine inner: return inner._done;
                default: return true;
            }
        }

        static void Advance(Coroutine c)
        {
            c._frame = frameCount;
            while (c._stack.Count > 0 && !c._done)
            {
                IEnumerator top = c._stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogError(e.GetType().Name + ": " + e.Message + " in a coroutine of " + c._owner.GetType().Name + "\n" + e.StackTrace);
                    c._done = true;
                    return;
                }
                if (!more) { c._stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c._stack.Push(nested); continue; }
                c._wait = y;
                if (y is WaitForSeconds w) c._resumeAt = time + w._seconds;
                return;
            }
            c._done = true;
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float delay)
        {
            // A method the script lacks does nothing here, while Unity logs an error when an
            // Invoke finds no such method.
            Schedule(owner, delay, () => Send(owner, methodName, null));
        }

        /// <summary>Runs an action after a delay of game time, unless its owner is destroyed first.</summary>
        public static void Schedule(Component owner, float delay, Action action) { _timers.Add((owner, time + delay, action)); }

        // ---- finding ----

        internal static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in _objects)
            {
                if (go._destroyed || go.name != parts[0] || !go.activeInHierarchy) continue;
                if (parts.Length == 1) return go;
                Transform t = go.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag gives null in this stub, unlike Unity, which throws.
        /// </summary>
        internal static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in _objects)
                if (!go._destroyed && go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        internal static IEnumerable<T> All<T>() where T : Component
        {
            foreach (GameObject go in _objects.ToArray())
                foreach (Component c in go._components.ToArray())
                    if (c is T t && !c._destroyed) yield return t;
        }

        // ---- prefabs and cloning ----

        internal static Object LoadPrefab(string path)
        {
            if (_prefabs.TryGetValue(path, out GameObject template)) return template;
            if (!_prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
            _buildingTemplate = true;
            try { template = build(); } finally { _buildingTemplate = false; }
            _prefabs[path] = template;
            return template;
        }

        /// <summary>Clones a whole hierarchy; references that led inside the original lead inside the clone.</summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            _suspend++;
            GameObject clone;
            try
            {
                clone = CloneTree(src, null, map, pairs);
                foreach (var p in pairs) CopyFields(p.Item1, p.Item2, map);
                foreach (var p in pairs) p.Item2.Remap(o => map.TryGetValue(o, out Object m) ? m : o);
                clone.name = src.name + "(Clone)";
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            finally { EndBuild(); }
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject dst = new GameObject(src.name);
            dst._activeSelf = src._activeSelf;
            dst.tag = src.tag;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            if (parent != null) dst.transform.SetParent(parent, false);
            foreach (Component c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = dst;
                dst._components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
                Added(copy);
            }
            foreach (Transform child in src.transform) CloneTree(child.gameObject, dst.transform, map, pairs);
            return dst;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields marked SerializeField are skipped here, while Unity's
                    // Instantiate copies them.
                    if (!engineType && !f.IsPublic || f.IsInitOnly) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++)
                    if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) copy.SetValue(me, i);
                return copy;
            }
            if (value != null && value.GetType().IsGenericType && value is ICollection)
                return Activator.CreateInstance(value.GetType(), value);
            return value;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string _scene;
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress stays at 0.9 until the load is done, then reads 1. Unity's progress starts at 0
        /// and rises while loading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0.9f; } }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.LoadPrefab(path); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene loads once allowSceneActivation is true, at the start of a frame.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.LoadSceneAsync(sceneName); }
    }
}
