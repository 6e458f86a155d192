// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement), written for this
// project; only the members that the project calls, plus the host's part (Engine, SceneManager.AddScene,
// Resources.Add, Input.Set*). Plain, but doing the real work: objects, the frame, coroutines, box physics, input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal string objName = "";
        public virtual string name { get => objName; set => objName = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => o is Object ob ? this == ob : o is null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static GameObject Instantiate(GameObject original) => Engine.Copy(original, null, null);
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Copy(original, position, rotation);
        public static void Destroy(Object obj, float t = 0) { if (obj) Engine.destroys.Add((obj, Time.time + t)); }
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Engine.all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) return g;
                foreach (var c in go.components) if (c is T t && !c.destroyed) return t;
            }
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.Objects<T>(false).ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeField = true, isPrefab;
        [NonSerialized] Transform tr;
        public string tag = "Untagged";
        public int layer;
        public Transform transform => tr;

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), true)
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect, bool register)
        {
            objName = name;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
            if (register) Engine.all.Add(this);
        }

        public bool activeSelf => activeField;
        public bool activeInHierarchy => activeField && !isPrefab && !destroyed && (tr.parentT == null || tr.parentT.go.activeInHierarchy);
        public bool active { get => activeSelf; set => SetActive(value); }
        public void SetActive(bool value)
        {
            if (activeField == value) return;
            bool was = activeInHierarchy;
            activeField = value;
            if (!was && activeInHierarchy) Engine.Awaken(this);
            // Deactivating stops the coroutines of scripts in this hierarchy but sends no
            // OnDisable in this stub, while Unity calls OnDisable on each enabled script that
            // leaves the active hierarchy.
            if (was && !activeInHierarchy) Engine.coroutines.RemoveAll(c => c.owner.transform.IsChildOf(tr));
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t && !c.destroyed) return t; return default; }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInParent<T>() => tr.GetComponentInParent<T>();
        public T GetComponentInChildren<T>() => tr.GetComponentInChildren<T>();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy && Engine.all.Contains(this)) Engine.Wake(mb);
            return c;
        }

        public void SendMessage(string methodName)
        {
            bool found = false;
            foreach (var c in components.ToArray()) if (c is MonoBehaviour) found |= Engine.Call(c, methodName);
            if (!found) Console.WriteLine($"SendMessage {methodName} has no receiver!");
        }

        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            foreach (var go in Engine.all)
            {
                if (go.objName != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                var t = go.tr.parentT;
                int i = parts.Length - 2;
                for (; i >= 0 && t != null && t.go.objName == parts[i]; i--) t = t.parentT;
                if (i < 0 && (!name.StartsWith("/") || t == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentT) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public T GetComponentInChildren<T>()
        {
            var c = go.GetComponent<T>();
            if (c != null) return c;
            foreach (var child in transform.children) if (child.go.activeInHierarchy && (c = child.GetComponentInChildren<T>()) != null) return c;
            return default;
        }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                // Turning a script off sends no OnDisable in this stub, unlike Unity, which calls
                // OnDisable when an enabled script on an active object is disabled.
                enabledField = value;
                if (value && this is MonoBehaviour mb && mb.awoken && go.activeInHierarchy) Engine.Call(mb, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            if (co.Step()) Engine.coroutines.Add(co);
            return co;
        }
        public void StopAllCoroutines() => Engine.coroutines.RemoveAll(c => c.owner == (object)this);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float until;
        internal int frame;
        internal bool Step()
        {
            try
            {
                if (!routine.MoveNext()) return false;
            }
            catch (Exception e) { Engine.LogException(e); return false; }
            frame = Time.frameCount + 1;
            // Only WaitForSeconds delays by time here. Any other yielded value, a yielded
            // Coroutine included, waits a single frame, whereas Unity waits for a yielded
            // Coroutine to run to its end.
            until = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 scale = Vector3.one;
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => scale; set => scale = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT == null ? scale : Vector3.Scale(parentT.lossyScale, scale);
        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d);
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }
        internal bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentT) if (t == (object)p) return true; return false; }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera main => Engine.Objects<Camera>(false).FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = Screen.height / 2f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(Screen.width / 2f + p.x / p.z * f, Screen.height / 2f + p.y / p.z * f, p.z);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed in this stub, so WorldToScreenPoint always maps onto 1920 by
        /// 1080. Unity reports the current window or screen resolution.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag, mass = 1f;
        public bool useGravity = true, isKinematic;
        [NonSerialized] internal Vector3 accel, deltaV;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: accel += force / mass; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: deltaV += force / mass; break;
                default: deltaV += force; break;
            }
        }
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            var d = transform.position - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0 && dist > explosionRadius) return;
            float falloff = explosionRadius > 0 ? 1 - dist / explosionRadius : 1;
            AddForce((dist > 0 ? d / dist : Vector3.up) * explosionForce * falloff);
        }
    }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size => extents * 2f;
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
    }

    /// <summary>
    /// Holds no friction or bounce values in this stub, and the physics step reads none. In Unity a
    /// physic material sets both.
    /// </summary>
    public class PhysicMaterial : Object { }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalExtents { get; }
        public Bounds bounds
        {
            get
            {
                // The axis-aligned box around the collider's local box, rotated and scaled into the world.
                var e = Vector3.Scale(LocalExtents, transform.lossyScale);
                var r = transform.rotation;
                Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
                var ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(transform.TransformPoint(LocalCenter), ext * 2f);
            }
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalExtents => size * 0.5f;
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 LocalCenter => center;
        /// <summary>
        /// A sphere counts as the box around it here, with half-size equal to the radius, for
        /// bounds, raycasts and contacts. Unity tests the round shape itself, so near the box
        /// corners this stub reports hits and touches that Unity would not.
        /// </summary>
        internal override Vector3 LocalExtents => Vector3.one * radius;
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public PhysicMaterial material;
        internal override Vector3 LocalCenter => center;
        /// <summary>
        /// A capsule becomes a box in this stub, always standing along the local y axis, with a
        /// half-height of at least the radius. Unity tests the rounded shape and lets a capsule lie
        /// along x, y or z.
        /// </summary>
        internal override Vector3 LocalExtents => new Vector3(radius, Math.Max(height / 2f, radius), radius);
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => rigidbody ? rigidbody.gameObject : collider.gameObject;
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the collider is filled in here. Unity's RaycastHit also carries the hit point,
        /// normal and distance.
        /// </summary>
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Transform transform => rigidbody ? rigidbody.transform : collider.transform;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const int DefaultRaycastLayers = ~(1 << 2);
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Cast(origin, direction, maxDistance, DefaultRaycastLayers, out hitInfo);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Cast(origin, direction, maxDistance, layerMask, out _);

        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = default;
            var d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.bounds;
                if (b.Contains(origin)) continue;
                float tmin = 0, tmax = float.MaxValue;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = Axis(origin, i), dir = Axis(d, i), lo = Axis(b.min, i), hi = Axis(b.max, i);
                    if (Math.Abs(dir) < 1e-9f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                    tmin = Math.Max(tmin, Math.Min(t1, t2));
                    tmax = Math.Min(tmax, Math.Max(t1, t2));
                    miss = tmin > tmax;
                }
                if (miss || tmin > best) continue;
                best = tmin;
                found = true;
                hit = new RaycastHit { collider = c };
            }
            return found;
        }

        static float Axis(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
        static List<Collider> Live() => Engine.Objects<Collider>(false).Where(c => c.enabled).ToList();

        // Moves each non-kinematic body, pushes it out of solid boxes, then sends the enter messages of new contacts.
        internal static void Step()
        {
            float dt = Time.deltaTime;
            var colliders = Live();
            foreach (var rb in Engine.Objects<Rigidbody>(false))
            {
                if (rb.isKinematic) { rb.accel = rb.deltaV = Vector3.zero; continue; }
                var v = rb.velocity + rb.accel * dt + rb.deltaV + (rb.useGravity ? gravity * dt : Vector3.zero);
                rb.accel = rb.deltaV = Vector3.zero;
                v *= Mathf.Clamp01(1f - rb.drag * dt);
                rb.transform.position += v * dt;
                foreach (var own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == rb))
                    foreach (var other in colliders)
                    {
                        if (other.isTrigger || other.attachedRigidbody == rb) continue;
                        Bounds a = own.bounds, b = other.bounds;
                        float px = Math.Min(a.max.x - b.min.x, b.max.x - a.min.x), py = Math.Min(a.max.y - b.min.y, b.max.y - a.min.y), pz = Math.Min(a.max.z - b.min.z, b.max.z - a.min.z);
                        if (px <= 1e-4f || py <= 1e-4f || pz <= 1e-4f) continue;
                        Vector3 push;
                        if (py <= px && py <= pz) push = new Vector3(0, a.center.y >= b.center.y ? py : -py, 0);
                        else if (px <= pz) push = new Vector3(a.center.x >= b.center.x ? px : -px, 0, 0);
                        else push = new Vector3(0, 0, a.center.z >= b.center.z ? pz : -pz);
                        rb.transform.position += push;
                        if (push.x * v.x < 0) v.x = 0;
                        if (push.y * v.y < 0) v.y = 0;
                        if (push.z * v.z < 0) v.z = 0;
                    }
                rb.velocity = v;
            }

            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == rb || !a.bounds.Intersects(Grow(b.bounds))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ra && !ra.isKinematic) && !(rb && !rb.isKinematic)) continue;
                    now.Add((a, b));
                    // Only enter messages are sent. A pair that stays in touch is just kept in
                    // touching, and a pair that parts is dropped without a message. Unity also
                    // sends OnTriggerStay, OnTriggerExit, OnCollisionStay and OnCollisionExit.
                    if (touching.Contains((a, b))) continue;
                    if (trigger) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
                    else { Send(a, "OnCollisionEnter", new Collision { collider = b }); Send(b, "OnCollisionEnter", new Collision { collider = a }); }
                }
            touching = now;
        }

        static Bounds Grow(Bounds b) { b.extents += Vector3.one * 1e-3f; return b; }

        static void Send(Collider to, string message, object arg)
        {
            var targets = new List<GameObject> { to.gameObject };
            var rb = to.attachedRigidbody;
            if (rb && rb.gameObject != to.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) Engine.Call(c, message, arg);
        }
    }

    /// <summary>
    /// These values are numbered from 0 in this order here, so casts to or from int differ from
    /// Unity. In Unity, for example, A is 97, Space is 32 and Escape is 27.
    /// </summary>
    public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Escape, Space, Comma }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), pendingDown = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseHeld = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => mouseHeld.Contains(button);
        /// <summary>
        /// Returns the raw value in this stub, so keys jump straight between -1, 0 and 1. Unity's
        /// GetAxis eases keyboard axes toward their target over several frames.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);
        public static float GetAxisRaw(string axisName)
        {
            axes.TryGetValue(axisName, out float v);
            if (axisName == "Horizontal") v += (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0);
            if (axisName == "Vertical") v += (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0);
            return axisName.StartsWith("Mouse") ? v : Mathf.Clamp(v, -1f, 1f);
        }

        // Host: the state of the keyboard and mouse; a press shows in GetKeyDown in the next frame only.
        public static void SetKey(KeyCode key, bool pressed) { if (pressed ? held.Add(key) : held.Remove(key)) { if (pressed) pendingDown.Add(key); } }
        public static void SetMouseButton(int button, bool pressed) { if (pressed) mouseHeld.Add(button); else mouseHeld.Remove(button); }
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void BeginFrame()
        {
            down.Clear(); down.UnionWith(pendingDown); pendingDown.Clear();
        }
        internal static void Reset() { held.Clear(); down.Clear(); pendingDown.Clear(); mouseHeld.Clear(); axes.Clear(); }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Time
    {
        /// <summary>
        /// Every frame advances by exactly 0.02 seconds here, so time is simulated and not
        /// measured. In Unity, deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static bool isQuitting { get; internal set; }
        /// <summary>
        /// Only raises isQuitting in this stub. Unity shuts the running player down.
        /// </summary>
        public static void Quit() => isQuitting = true;
    }

    public class AudioClip : Object { public AudioClip(string name) { objName = name; } }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play only sets a flag here: no sound plays, and isPlaying stays true until Stop. In
        /// Unity, isPlaying turns false once a non-looping clip finishes.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
    public class AudioListener : Behaviour { public static bool pause; }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Parameters are only stored in this stub; nothing reads them and no animation plays. In
        /// Unity they drive the animator's state machine.
        /// </summary>
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
    }

    public class Material : Object { public Material(string name) { objName = name; } }
    public class Sprite : Object { public Sprite(string name) { objName = name; } }
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        // No per-renderer copies here, so the shared material is the one set.
        public Material sharedMaterial => material;
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        /// <summary>
        /// Only prefabs registered through Add are found, keyed by their name, and any T that a
        /// GameObject cannot be cast to gets null. Unity loads assets of any type by path from
        /// Resources folders.
        /// </summary>
        public static T Load<T>(string path) where T : Object => prefabs.TryGetValue(path, out var p) ? p as T : null;
        // Host: keeps a built object out of the scene as the prefab of that name (build it inactive, then add it).
        public static void Add(GameObject prefab)
        {
            foreach (var t in Engine.Tree(prefab.transform)) { t.go.isPrefab = true; Engine.all.Remove(t.go); }
            prefab.activeField = true;
            prefabs[prefab.name] = prefab;
        }
    }

    // The host's part of the engine: the frame in Unity's order, scene objects, messages and copies.
    public static class Engine
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static void Frame()
        {
            SceneManagement.SceneManager.LoadPending();
            Input.BeginFrame();
            foreach (var b in Behaviours()) if (!b.started) { b.started = true; Call(b, "Start"); }
            // FixedUpdate and the physics step run exactly once per frame here, because a frame's
            // length equals the fixed step. Unity may run them zero or several times in one frame
            // when frame time and fixed time step differ.
            foreach (var b in Behaviours()) if (b.started) Call(b, "FixedUpdate");
            Physics.Step();
            foreach (var b in Behaviours()) if (b.started) Call(b, "Update");
            foreach (var co in coroutines.ToArray())
            {
                if (!coroutines.Contains(co)) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                if (Time.frameCount >= co.frame && Time.time + 1e-4f >= co.until && !co.Step()) coroutines.Remove(co);
            }
            foreach (var b in Behaviours()) if (b.started) Call(b, "LateUpdate");
            Photon.Pun.PhotonNetwork.Tick();
            foreach (var d in destroys.ToArray()) if (d.at <= Time.time + 1e-4f) { destroys.Remove(d); DestroyNow(d.obj); }
            Time.time += Time.deltaTime;
            Time.frameCount++;
        }

        public static void Reset()
        {
            foreach (var go in all.ToArray()) DestroyNow(go);
            foreach (var p in Resources.prefabs.Values) DestroyNow(p);
            all.Clear(); coroutines.Clear(); destroys.Clear(); Resources.prefabs.Clear();
            SceneManagement.SceneManager.Reset();
            Physics.touching.Clear();
            Input.Reset();
            Time.time = 0; Time.frameCount = 0;
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            AudioListener.pause = false;
            Application.isQuitting = false;
            Random.Reset();
            Photon.Pun.PhotonNetwork.Reset();
        }

        internal static List<T> Objects<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var go in all.ToArray())
                if (includeInactive || go.activeInHierarchy)
                    foreach (var c in go.components) if (c is T t && !c.destroyed) list.Add(t);
            return list;
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            Objects<MonoBehaviour>(false).Where(b => b.enabled && !b.destroyed && b.gameObject.activeInHierarchy);

        internal static void LogException(Exception e)
        {
            var frame = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Console.WriteLine($"{e.GetType().Name}: {e.Message}" + (frame == null ? "" : $"\n  {frame}"));
        }

        // Messages are found by name and argument count, private ones too, as Unity finds them.
        internal static bool Call(Component c, string name, params object[] args)
        {
            var key = (c.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            if (m == null) return false;
            try
            {
                if (m.Invoke(c, args) is IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return true;
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.destroyed) Call(b, "OnEnable");
        }

        internal static void Awaken(GameObject root)
        {
            foreach (var t in Tree(root.transform))
                if (t.go.activeInHierarchy)
                    foreach (var c in t.go.components.ToArray()) if (c is MonoBehaviour mb) Wake(mb);
        }

        internal static List<Transform> Tree(Transform root)
        {
            var list = new List<Transform> { root };
            for (int i = 0; i < list.Count; i++) list.AddRange(list[i].children);
            return list;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            // Destroying sends no OnDisable or OnDestroy in this stub, whereas Unity sends them to
            // the destroyed object's scripts.
            if (obj is GameObject go)
            {
                go.transform.parentT?.children.Remove(go.transform);
                foreach (var t in Tree(go.transform))
                {
                    t.go.destroyed = true;
                    foreach (var c in t.go.components) c.destroyed = true;
                    all.Remove(t.go);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        // Instantiate: new objects for the whole hierarchy, each component's fields copied, and references that point
        // inside the copied hierarchy pointed at the copies.
        internal static GameObject Copy(GameObject original, Vector3? position, Quaternion? rotation)
        {
            var map = new Dictionary<Object, Object>();
            var made = new List<GameObject>();
            GameObject Clone(GameObject src, Transform parent)
            {
                var dst = new GameObject(src.name, src.transform is RectTransform, false) { tag = src.tag, layer = src.layer, activeField = src.activeField };
                made.Add(dst);
                map[src] = dst;
                map[src.transform] = dst.transform;
                if (parent != null) { dst.transform.parentT = parent; parent.children.Add(dst.transform); }
                foreach (var c in src.components)
                {
                    if (c is Transform || c.destroyed) continue;
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.go = dst;
                    dst.components.Add(n);
                    map[c] = n;
                }
                foreach (var child in src.transform.children) Clone(child.go, dst.transform);
                return dst;
            }
            var root = Clone(original, null);
            root.objName = original.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map);
            if (position.HasValue) { root.transform.localPos = position.Value; root.transform.localRot = rotation.Value; }
            all.AddRange(made);
            if (root.activeInHierarchy) Awaken(root);
            return root;
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.Attributes & (FieldAttributes.NotSerialized | FieldAttributes.InitOnly)) == 0) f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Remap(arr.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var item in l) list.Add(Remap(item, map));
                    return list;
                default: return v;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static int pending = -1;
        // Host: the builder that makes the scene of that build index.
        public static void AddScene(int buildIndex, Action build) => builders[buildIndex] = build;
        // As in Unity, the load takes effect at the next frame: the scene's objects go, the new scene's are made.
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        internal static void LoadPending()
        {
            if (pending < 0) return;
            int index = pending;
            pending = -1;
            foreach (var go in Engine.all.ToArray()) if (go.transform.parent == null) Object.Destroy(go);
            foreach (var d in Engine.destroys.ToArray()) { Engine.destroys.Remove(d); Engine.DestroyNow(d.obj); }
            Engine.coroutines.Clear();
            builders[index]();
        }
        internal static void Reset() { builders.Clear(); pending = -1; }
    }
}

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public void Normalize() { this = normalized; }

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Angle(Vector3 from, Vector3 to)
        {
            double denom = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
            if (denom < 1e-15) return 0f;
            double dot = Math.Clamp(Dot(from, to) / denom, -1.0, 1.0);
            return (float)(Math.Acos(dot) * (180.0 / Math.PI));
        }
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float sq = d.sqrMagnitude;
            if (sq == 0f || (maxDistanceDelta >= 0f && sq <= maxDistanceDelta * maxDistanceDelta)) return target;
            return current + d / (float)Math.Sqrt(sq) * maxDistanceDelta;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n.sqrMagnitude == 0f) return identity;
            double h = angle * (Math.PI / 180.0) * 0.5, s = Math.Sin(h);
            return new Quaternion((float)(n.x * s), (float)(n.y * s), (float)(n.z * s), (float)Math.Cos(h));
        }

        // Unity order: Z first, then X, then Y (in world axes).
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles
        {
            get
            {
                Quaternion q = Normalize(this);
                double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
                // Rotation matrix entries of R = Ry * Rx * Rz.
                double m12 = 2 * (qy * qz - qw * qx);
                double m02 = 2 * (qx * qz + qw * qy), m22 = 1 - 2 * (qx * qx + qy * qy);
                double m10 = 2 * (qx * qy + qw * qz), m11 = 1 - 2 * (qx * qx + qz * qz);
                double m00 = 1 - 2 * (qy * qy + qz * qz), m20 = 2 * (qx * qz - qw * qy);
                double ex = Math.Asin(Math.Clamp(-m12, -1.0, 1.0)), ey, ez;
                if (Math.Abs(m12) < 0.9999999) { ey = Math.Atan2(m02, m22); ez = Math.Atan2(m10, m11); }
                else { ey = Math.Atan2(-m20, m00); ez = 0; } // gimbal lock: put all yaw into y
                return new Vector3(Wrap360(ex), Wrap360(ey), Wrap360(ez));
            }
            set { this = Euler(value); }
        }

        static float Wrap360(double rad)
        {
            double d = rad * (180.0 / Math.PI) % 360.0;
            if (d <= 0) d += 360.0; // also turns -0 into 0 below
            float f = (float)d;
            return f >= 360f ? 0f : f;
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            if (f.sqrMagnitude == 0f) return identity;
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1e-12f) // forward parallel to up: keep world right as the right axis
            {
                r = Vector3.right - f * Vector3.Dot(f, Vector3.right);
                if (r.sqrMagnitude < 1e-12f) r = Vector3.Cross(Vector3.up, f);
            }
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromAxes(r, u, f);
        }

        // Rotation whose columns are the given orthonormal right, up, forward axes.
        static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f)
        {
            double m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z;
            double tr = m00 + m11 + m22, qx, qy, qz, qw;
            if (tr > 0)
            {
                double s = Math.Sqrt(tr + 1.0) * 2;
                qw = 0.25 * s; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2;
                qw = (m21 - m12) / s; qx = 0.25 * s; qy = (m01 + m10) / s; qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2;
                qw = (m02 - m20) / s; qx = (m01 + m10) / s; qy = 0.25 * s; qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2;
                qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s; qz = 0.25 * s;
            }
            return Normalize(new Quaternion((float)qx, (float)qy, (float)qz, (float)qw));
        }

        static bool IsEqualUsingDot(float dot) => dot > 1.0f - 1e-6f;

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1.0f);
            return IsEqualUsingDot(dot) ? 0f : (float)(Math.Acos(dot) * 2.0 * (180.0 / Math.PI));
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float sq = Dot(q, q);
            if (sq == 0f) return identity;
            return new Quaternion(-q.x / sq, -q.y / sq, -q.z / sq, q.w / sq);
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float m = (float)Math.Sqrt(Dot(q, q));
            return m < float.Epsilon ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => SlerpUnclamped(a, b, Mathf.Clamp01(t));

        static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            a = Normalize(a); b = Normalize(b);
            double dot = Dot(a, b);
            if (dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
            double wa, wb;
            if (dot > 0.9995) { wa = 1 - t; wb = t; }
            else
            {
                double th = Math.Acos(Math.Min(dot, 1.0)), s = Math.Sin(th);
                wa = Math.Sin((1 - t) * th) / s; wb = Math.Sin(t * th) / s;
            }
            return Normalize(new Quaternion((float)(a.x * wa + b.x * wb), (float)(a.y * wa + b.y * wb),
                (float)(a.z * wa + b.z * wb), (float)(a.w * wa + b.w * wb)));
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            from = Normalize(from); to = Normalize(to);
            float angle = Angle(from, to);
            if (angle == 0f) return to;
            return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }

        public static bool operator ==(Quaternion a, Quaternion b) => IsEqualUsingDot(Dot(a, b));
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
        public static Color blue => new Color(0, 0, 1, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);
        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }
        public static bool operator !=(Color x, Color y) => !(x == y);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        public static float Round(float f) => (float)Math.Round(f);
    }

    public static class Random
    {
        /// <summary>
        /// The seed is fixed here and Reset restores it, so every run gives the same sequence.
        /// Unity seeds its generator differently at each start.
        /// </summary>
        static System.Random rng = new System.Random(0);
        internal static void Reset() { rng = new System.Random(0); }
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1)); // 0..1 inclusive
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            return minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive) : rng.Next(maxExclusive + 1, minInclusive + 1);
        }
    }
}
