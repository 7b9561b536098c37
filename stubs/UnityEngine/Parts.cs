// Stand-in for Unity's plain parts: renderers, materials, textures, audio, animator, particles,
// rigidbody, colliders, camera, cloth. They keep values; nothing is drawn, played or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        public Color color = Color.white;
        public Texture mainTexture;

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            _floats = new Dictionary<string, float>(source._floats);
        }
        public void SetFloat(string property, float value) { _floats[property] = value; }
        public float GetFloat(string property) { return _floats.TryGetValue(property, out float v) ? v : 0f; }
        /// <summary>
        /// _Color and _MainTex always count, and other names count only after SetFloat; Unity
        /// answers from the material's shader.
        /// </summary>
        public bool HasProperty(string property) { return property == "_Color" || property == "_MainTex" || _floats.ContainsKey(property); }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        byte[] _bytes;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>Keeps the image bytes; nothing is decoded.</summary>
        public bool LoadImage(byte[] data) { _bytes = data; return data != null && data.Length > 0; }
        /// <summary>
        /// Gives back whatever bytes LoadImage kept, in any format, or an empty array, where Unity
        /// encodes the pixels as JPG; LoadImage here also leaves width and height as built, where
        /// Unity resizes to the image.
        /// </summary>
        public byte[] EncodeToJPG() { return _bytes ?? new byte[0]; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material _shared;
        Material _instance;
        Material[] _materials;

        /// <summary>Like Unity, the first read makes this renderer's own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (_instance == null && _shared != null) _instance = new Material(_shared);
                return _instance;
            }
            set { _instance = value; }
        }
        public Material sharedMaterial { get { return _instance ?? _shared; } set { _shared = value; _instance = null; } }
        /// <summary>A copy of the array; assign it back to change it.</summary>
        public Material[] materials
        {
            get { return (Material[])(_materials ?? new[] { material }).Clone(); }
            set { _materials = (Material[])value.Clone(); if (value.Length > 0) _instance = value[0]; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        public bool loop;
        public float time;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying turns true even with no clip and stays true until Stop; in Unity it stays
        /// false with no clip and turns false when a clip that does not loop ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>
    /// Bool parameters and speed. A scene attaches clip events: a method sent by name to an object
    /// a set time after a bool parameter turns true, or (parameter null) after the object becomes active.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        List<(string parameter, float delay, GameObject target, string method)> _events = new List<(string, float, GameObject, string)>();
        public float speed = 1f;

        public void AddEvent(string parameter, float delay, GameObject target, string method)
        {
            _events.Add((parameter, delay, target, method));
        }
        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            _bools[name] = value;
            if (value && !was) Fire(name);
        }
        public bool GetBool(string name) { return _bools.TryGetValue(name, out bool v) && v; }

        internal override void OnActivated() { Fire(null); }
        internal override void Remap(Func<Object, Object> map)
        {
            _events = _events.ConvertAll(e => (e.parameter, e.delay, (GameObject)map(e.target), e.method));
        }

        void Fire(string parameter)
        {
            foreach (var e in _events)
                if (e.parameter == parameter)
                    Engine.Schedule(this, e.delay, () => { if (e.target) e.target.SendMessage(e.method); });
        }
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        /// <summary>How long the effect stays alive after its object becomes active.</summary>
        public float duration = 1f;
        double _aliveUntil;
        /// <summary>
        /// playOnAwake is never read: the effect is alive for duration seconds each time its object
        /// becomes active, while Unity leaves a system with playOnAwake off stopped.
        /// </summary>
        internal override void OnActivated() { _aliveUntil = Engine.time + duration; }
        public bool IsAlive() { return Engine.time < _aliveUntil; }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>Keeps velocities that forces change; nothing moves by itself.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                // Velocity changes at once; Unity applies forces in its next physics step.
                case ForceMode.Force: velocity += force * (Time.deltaTime / mass); break;
                case ForceMode.Acceleration: velocity += force * Time.deltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        /// <summary>
        /// No time factor and no inertia tensor here; Unity's default mode scales by the physics
        /// step and divides by the inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque) { angularVelocity += torque / mass; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    /// <summary>A contact, filled in by the host as physics would.</summary>
    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public Vector3 impulse;
        public ContactPoint[] contacts = new ContactPoint[0];
        public Transform transform { get { return collider?.transform; } }
        public GameObject gameObject { get { return collider?.gameObject; } }
    }

    public struct ClothSphereColliderPair
    {
        public SphereCollider first, second;
        public ClothSphereColliderPair(SphereCollider a, SphereCollider b) { first = a; second = b; }
    }

    public class Cloth : Component
    {
        public ClothSphereColliderPair[] sphereColliders = new ClothSphereColliderPair[0];
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public Ray ScreenPointToRay(Vector3 p)
        {
            float t = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 dir = new Vector3((p.x / Screen.width * 2f - 1f) * t * aspect, (p.y / Screen.height * 2f - 1f) * t, 1f);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider?.transform; } }
    }

    /// <summary>Rays against the active sphere colliders only.</summary>
    public static class Physics
    {
        /// <summary>The nearest hit.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            RaycastHit[] hits = RaycastAll(ray);
            Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
            hit = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        /// <summary>Every hit, in no set order, as Unity documents: here the colliders' order.</summary>
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (SphereCollider s in Engine.All<SphereCollider>())
            {
                if (!s.enabled || !s.gameObject.activeInHierarchy) continue;
                Vector3 c = s.transform.TransformPoint(s.center);
                Vector3 sc = s.transform.lossyScale;
                float r = s.radius * Math.Max(Math.Abs(sc.x), Math.Max(Math.Abs(sc.y), Math.Abs(sc.z)));
                Vector3 oc = ray.origin - c;
                float b = Vector3.Dot(oc, ray.direction);
                float disc = b * b - (oc.sqrMagnitude - r * r);
                if (disc < 0) continue;
                float d = -b - (float)Math.Sqrt(disc);
                // An origin inside the sphere hits at the exit point; Unity's raycasts miss
                // colliders that contain their origin.
                if (d < 0) d = -b + (float)Math.Sqrt(disc);
                if (d < 0) continue;
                hits.Add(new RaycastHit { point = ray.GetPoint(d), distance = d, collider = s });
            }
            return hits.ToArray();
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.FrameTime; } }
        /// <summary>
        /// With no time scale here, both deltas are the same frame time; in Unity they differ once
        /// Time.timeScale is not 1.
        /// </summary>
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        public static float time { get { return (float)Engine.time; } }
        public static float realtimeSinceStartup { get { return (float)Engine.time; } }
        public static int frameCount { get { return Engine.frameCount; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled;
    }

    public static class Input
    {
        static readonly Gyroscope _gyro = new Gyroscope();
        public static Gyroscope gyro { get { return _gyro; } }
        /// <summary>True during the frame after the host pressed the button (button 0 only).</summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.mouseDown; }
        public static int touchCount { get { return Engine.touches.Length; } }
        public static Touch[] touches { get { return (Touch[])Engine.touches.Clone(); } }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Output("Log: " + message); }
        public static void LogWarning(object message) { Engine.Output("Warning: " + message); }
        public static void LogError(object message) { Engine.Output("Error: " + message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void Break() { }
        public static void DebugBreak() { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RPC : Attribute { }
}
