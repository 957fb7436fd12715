// Stand-in for UnityEngine's input, screen, application, PlayerPrefs, Resources, cameras, colliders and raycasts,
// textures, meshes, bodies, joints, the navmesh and debug output (plain replacement of the engine; only the members the game calls).
// Cameras, visibility, raycasts, bodies (a plain step: gravity, resting, first touches), 2-D hinges and the navmesh's areas compute for real.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }
    public enum KeyCode { None, Escape = 27, Space = 32, Mouse0 = 323 }

    public static class Input
    {
        internal static Touch[] touchList = new Touch[0];
        internal static bool mouseHeld, mouseHeldLastFrame;
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysLastFrame = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
        static Vector3 lastMouse, mouseDelta;
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        /// <summary>
        /// Unlike Unity, which keeps input state from frame to frame within one run, this stub
        /// clears every held key, button, touch, mouse position and acceleration whenever
        /// ResetState is called.
        /// </summary>
        internal static void ResetState() { touchList = new Touch[0]; mouseHeld = mouseHeldLastFrame = pressedBefore = false; keysHeld.Clear(); keysLastFrame.Clear(); keysBefore.Clear(); mousePosition = lastMouse = mouseDelta = acceleration = Vector3.zero; }
        internal static void BeginFrame()
        {
            mouseHeldLastFrame = pressedBefore; pressedBefore = mouseHeld;
            keysLastFrame.Clear(); keysLastFrame.UnionWith(keysBefore); keysBefore.Clear(); keysBefore.UnionWith(keysHeld);
            mouseDelta = mousePosition - lastMouse; lastMouse = mousePosition;
        }
        static bool pressedBefore;
        public static int touchCount { get { return touchList.Length; } }
        public static Touch GetTouch(int index) { return touchList[index]; }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        /// <summary>
        /// Only button 0 is ever reported as held here, so the right and middle buttons always give
        /// false, unlike Unity, which reports them too.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseHeld && !mouseHeldLastFrame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseHeld && mouseHeldLastFrame; }
        public static bool GetButton(string name) { return name == "Fire1" && GetMouseButton(0); }
        public static bool GetButtonDown(string name) { return name == "Fire1" && GetMouseButtonDown(0); }
        public static bool GetButtonUp(string name) { return name == "Fire1" && GetMouseButtonUp(0); }
        /// <summary>
        /// Only "Mouse X" and "Mouse Y" are answered here, as the mouse's movement since the last
        /// frame times 0.1. Every other axis name gives 0.
        /// </summary>
        public static float GetAxis(string name) { return name == "Mouse X" ? mouseDelta.x * 0.1f : name == "Mouse Y" ? mouseDelta.y * 0.1f : 0f; }
        public static bool GetKeyDown(KeyCode key) { return keysHeld.Contains(key) && !keysLastFrame.Contains(key); }
        public static bool anyKey { get { return keysHeld.Count > 0 || mouseHeld || touchList.Length > 0; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1024 by 768 here, and these are plain fields that anything can
        /// overwrite. In Unity they are read-only properties that follow the real display.
        /// </summary>
        public static int width = 1024, height = 768;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; } = "";
        public static string persistentDataPath { get; internal set; } = Path.Combine(Path.GetTempPath(), "unity-standin");
        /// <summary>
        /// Reachability is a fixed value here, so the game always sees a local network, unlike
        /// Unity, which reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate = -1;
        public static bool quitRequested { get; internal set; }
        public static string openedURL { get; internal set; }
        public static void LoadLevel(string name) { EngineHost.RequestLevel(name); }
        public static void LoadLevel(int index) { EngineHost.RequestLevel(index); }
        /// <summary>
        /// Quit only raises a flag for the host to read, and the run keeps going. A Unity player
        /// shuts down instead.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        /// <summary>
        /// OpenURL only records the address, and nothing is opened. Unity hands the URL to the
        /// system browser.
        /// </summary>
        public static void OpenURL(string url) { openedURL = url; }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Log("", message); }
        public static void LogWarning(object message) { EngineHost.Log("", "Warning: " + message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogError(object message) { EngineHost.Log("Error: ", message); }
        public static void LogException(Exception exception) { EngineHost.Log("Exception: ", exception); }
        /// <summary>
        /// Nothing is drawn here. In Unity this draws a line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) { }
    }

    /// <summary>Kept as plain text lines (key, type, value) in PlayerPrefs.txt under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
        internal static void Reload()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] p = line.Split('\t');
                if (p.Length < 3) continue;
                string v = Uri.UnescapeDataString(p[2]);
                values[Uri.UnescapeDataString(p[0])] = p[1] == "int" ? int.Parse(v, CultureInfo.InvariantCulture) : p[1] == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
            }
        }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "int" : kv.Value is float ? "float" : "string") + "\t"
                + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }
        /// <summary>
        /// Each Set writes the whole file at once. Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, object value) { values[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
    }

    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    /// <summary>Prefabs the host registers, and text and image files under the project's Resources folders.</summary>
    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (EngineHost.prefabs.TryGetValue(path, out Object prefab)) return type.IsInstanceOfType(prefab) ? prefab : null;
            foreach (string folder in EngineHost.resourceFolders)
            {
                string dir = Path.GetDirectoryName(Path.Combine(folder, path)), file = Path.GetFileName(path);
                if (!Directory.Exists(dir)) continue;
                foreach (string f in Directory.GetFiles(dir, file + ".*"))
                {
                    string ext = Path.GetExtension(f).ToLowerInvariant();
                    Object asset = ext == ".png" || ext == ".jpg" ? (Object)LoadTexture(f) : ext == ".meta" ? null : new TextAsset(File.ReadAllBytes(f));
                    if (asset != null && type.IsInstanceOfType(asset)) { asset.name = file; return asset; }
                }
            }
            return null;
        }
        static Texture2D LoadTexture(string file) { var t = new Texture2D(2, 2); t.LoadImage(File.ReadAllBytes(file)); return t; }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// The load finishes before this returns, so the request is already complete and holds its
        /// asset. Unity may spread the load over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
        /// <summary>
        /// This does nothing here, unlike Unity, which frees the asset.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public int value;
        public static implicit operator int(LayerMask m) { return m.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
        /// <summary>Names past Unity's built-in layers get the next free index, as a project's tag manager would give them.</summary>
        public static int NameToLayer(string name)
        {
            int i = names.IndexOf(name);
            // An unknown name is given a new layer index here, where Unity returns -1. For
            // example, the first unknown name gets index 8, the next one 9.
            if (i < 0) { names.Add(name); i = names.Count - 1; }
            return i;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f;
        public bool orthographic;
        public Color backgroundColor;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public static Camera main { get { return EngineHost.Objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); } }
        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
        public float aspect { get { return pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight; } }
        Vector2 HalfExtent(float depth)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
            return new Vector2(h * aspect, h);
        }
        Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }
        Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector2 h = HalfExtent(v.z);
            return ToWorld(new Vector3((v.x * 2 - 1) * h.x, (v.y * 2 - 1) * h.y, v.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = ToLocal(p);
            Vector2 h = HalfExtent(l.z);
            return new Vector3((h.x == 0 ? 0 : l.x / h.x) * 0.5f + 0.5f, (h.y == 0 ? 0 : l.y / h.y) * 0.5f + 0.5f, l.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1));
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }

        /// <summary>Whether a box is in view: not wholly outside one of the six planes of the camera's view (as culling tests).</summary>
        internal bool Sees(Bounds b)
        {
            Quaternion toLocal = Quaternion.Inverse(transform.rotation);
            Vector3 eye = transform.position;
            Vector2 unit = orthographic ? Vector2.zero : HalfExtent(1), fixedHalf = orthographic ? HalfExtent(0) : Vector2.zero;   // half the view at a depth
            var outside = new bool[6];
            for (int plane = 0; plane < 6; plane++) outside[plane] = true;
            for (int i = 0; i < 8; i++)
            {
                Vector3 p = toLocal * (b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1)) - eye);
                Vector2 h = fixedHalf + unit * p.z;
                outside[0] &= p.z < nearClipPlane; outside[1] &= p.z > farClipPlane;
                outside[2] &= p.x > h.x; outside[3] &= p.x < -h.x; outside[4] &= p.y > h.y; outside[5] &= p.y < -h.y;
            }
            return !outside.Any(o => o);
        }

        static HashSet<Renderer> seen = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);
        /// <summary>After each frame: renderers whose bounds come into Camera.main's view get OnBecameVisible, those that leave it
        /// (or are switched off) OnBecameInvisible, sent to their objects (only those with a script that listens are followed).</summary>
        internal static void SendVisibility()
        {
            Camera cam = main;
            var now = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);
            // Only Camera.main is checked here, and its cullingMask is ignored. In Unity a
            // renderer also becomes visible to other cameras, and only on the layers a camera
            // draws.
            if (cam != null) foreach (Renderer r in EngineHost.Live(Renderer.made)) if (r.enabled && Listens(r.gameObject) && cam.Sees(r.bounds)) now.Add(r);
            HashSet<Renderer> before = seen;
            seen = now;
            foreach (Renderer r in now) if (!before.Contains(r)) EngineHost.Deliver(r.gameObject, "OnBecameVisible", null);
            foreach (Renderer r in before) if (!now.Contains(r) && !r.destroyed) EngineHost.Deliver(r.gameObject, "OnBecameInvisible", null);
        }
        internal static void ForgetSeen() { seen.Clear(); }
        static readonly Dictionary<Type, bool> listening = new Dictionary<Type, bool>();
        static bool Listens(GameObject go)
        {
            foreach (Component c in go.components)
            {
                if (!(c is MonoBehaviour)) continue;
                if (!listening.TryGetValue(c.GetType(), out bool yes))
                    listening[c.GetType()] = yes = (EngineHost.FindMethod(c.GetType(), "OnBecameVisible", null, out _) ?? EngineHost.FindMethod(c.GetType(), "OnBecameInvisible", null, out _)) != null;
                if (yes) return true;
            }
            return false;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Vector2 textureCoord;
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider?.transform; } }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        /// <summary>The world-aligned box round the collider's own box (its local bounds, turned and scaled).</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 at = transform.position, scale = transform.lossyScale;
                Quaternion turn = transform.rotation;
                var world = new Bounds(at + turn * Vector3.Scale(scale, local.center), Vector3.zero);
                for (int i = 0; i < 8; i++) world.Encapsulate(at + turn * Vector3.Scale(scale, local.center + Vector3.Scale(local.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return world;
            }
        }
        internal abstract Bounds LocalBounds { get; }
        internal abstract bool LocalRaycast(Vector3 origin, Vector3 dir, out float t, out Vector3 normal, out Vector2 uv);
        /// <summary>Casts in the collider's own space (scale included) and maps the hit back to the world.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            if (!LocalRaycast(o, d, out float t, out Vector3 n, out Vector2 uv) || t < 0) return false;
            Vector3 p = transform.TransformPoint(o + d * t);
            float dist = Vector3.Distance(ray.origin, p);
            if (dist > maxDistance) return false;
            hitInfo = new RaycastHit { point = p, distance = dist, normal = transform.TransformDirection(n).normalized, textureCoord = uv, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 normal, out Vector2 uv)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; normal = Vector3.zero; uv = Vector2.zero; t = 0;
            for (int a = 0; a < 3; a++)
            {
                float lo = center[a] - size[a] / 2, hi = center[a] + size[a] / 2;
                if (Mathf.Abs(d[a]) < 1e-9f) { if (o[a] < lo || o[a] > hi) return false; continue; }
                float t1 = (lo - o[a]) / d[a], t2 = (hi - o[a]) / d[a];
                float sign = -1;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; sign = 1; }
                if (t1 > tmin) { tmin = t1; normal = Vector3.zero; normal[a] = sign; }
                tmax = Mathf.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0) return false;
            t = tmin;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * radius * 2); } }
        internal Vector3 WorldCentre { get { return transform.TransformPoint(center); } }
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 normal, out Vector2 uv)
        {
            uv = Vector2.zero; normal = Vector3.zero; t = 0;
            Vector3 oc = o - center;
            float a = Vector3.Dot(d, d), b = 2 * Vector3.Dot(oc, d), c = Vector3.Dot(oc, oc) - radius * radius;
            float disc = b * b - 4 * a * c;
            if (disc < 0 || c < 0) return false;
            t = (-b - Mathf.Sqrt(disc)) / (2 * a);
            if (t < 0) return false;
            normal = (o + d * t - center).normalized;
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Bounds LocalBounds
        {
            get
            {
                Vector3[] v = (sharedMesh ?? GetComponent<MeshFilter>()?.sharedMesh)?.vertices ?? new Vector3[0];
                var b = new Bounds(v.Length > 0 ? v[0] : Vector3.zero, Vector3.zero);
                foreach (Vector3 p in v) b.Encapsulate(p);
                return b;
            }
        }
        /// <summary>
        /// Triangles are hit from both sides, and the normal is turned to face the ray. Unity's
        /// raycasts skip back faces by default.
        /// </summary>
        internal override bool LocalRaycast(Vector3 o, Vector3 d, out float t, out Vector3 normal, out Vector2 uv)
        {
            t = float.PositiveInfinity; normal = Vector3.zero; uv = Vector2.zero;
            Mesh m = sharedMesh ?? GetComponent<MeshFilter>()?.sharedMesh;
            if (m == null) return false;
            Vector3[] v = m.vertices; int[] tri = m.triangles; Vector2[] uvs = m.uv;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 a = v[tri[i]], e1 = v[tri[i + 1]] - a, e2 = v[tri[i + 2]] - a;
                Vector3 p = Vector3.Cross(d, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f) continue;
                Vector3 s = o - a;
                float bu = Vector3.Dot(s, p) / det;
                if (bu < 0 || bu > 1) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float bv = Vector3.Dot(d, q) / det;
                if (bv < 0 || bu + bv > 1) continue;
                float tt = Vector3.Dot(e2, q) / det;
                if (tt < 0 || tt >= t) continue;
                t = tt; normal = Vector3.Cross(e1, e2).normalized;
                if (Vector3.Dot(normal, d) > 0) normal = -normal;
                if (uvs != null && uvs.Length == v.Length)
                    uv = uvs[tri[i]] * (1 - bu - bv) + uvs[tri[i + 1]] * bu + uvs[tri[i + 2]] * bv;
            }
            return !float.IsPositiveInfinity(t);
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool any = false;
            foreach (GameObject go in EngineHost.Objects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                    if (c.enabled && c.Raycast(ray, out RaycastHit h, maxDistance) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
            }
            return any;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return Raycast(new Ray(origin, direction), out _, maxDistance, layerMask); }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { if (ignore) ignored.Add((a, b)); else ignored.Remove((a, b)); }

        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float friction = 0.6f, contactOffset = 0.01f;   // Unity's default material and contact offset
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();
        internal static void Clear() { touching.Clear(); }

        /// <summary>A collider's shape in the world: a sphere, or a box or mesh as its world-aligned bounds.</summary>
        struct Shape
        {
            public Collider collider; public Bounds box; public Vector3 centre; public float radius; public bool round;
            public Shape(Collider c)
            {
                collider = c; box = c.bounds; round = c is SphereCollider;
                centre = round ? ((SphereCollider)c).WorldCentre : box.center; radius = round ? ((SphereCollider)c).WorldRadius : 0;
            }
        }

        /// <summary>One physics step. A non-kinematic body that has not moved since the last step and has no velocity sleeps, its
        /// contacts kept (as Unity's bodies do). Each other one, unless frozen, moves by its velocity under gravity and rests on the
        /// colliders that lay below its centre: lifted out of them, it stops falling and friction slows it (no bounce, nothing
        /// pushes it sideways). Colliders, one of them on such a body, that come within the contact offset of each other both get
        /// OnCollisionEnter.</summary>
        internal static void Step(float dt)
        {
            var now = new HashSet<(int, int)>();
            var awake = new List<Rigidbody>();
            var asleep = new HashSet<int>();
            foreach (Rigidbody b in EngineHost.Live(Rigidbody.made))
            {
                if (b.isKinematic) continue;
                if (b.transform.position == b.restedAt && b.velocity == Vector3.zero) foreach (Collider c in b.GetComponents<Collider>()) asleep.Add(c.GetInstanceID());
                else awake.Add(b);
            }
            foreach (var pair in touching) if (asleep.Contains(pair.Item1) || asleep.Contains(pair.Item2)) now.Add(pair);
            List<Shape> all = awake.Count == 0 ? new List<Shape>() : EngineHost.Live<Collider>().Where(c => c.enabled && !c.isTrigger).Select(c => new Shape(c)).ToList();
            foreach (Rigidbody b in awake.Where(b => b.constraints != RigidbodyConstraints.FreezeAll))
            {
                if (b.useGravity) b.velocity += gravity * dt;
                b.velocity *= Mathf.Clamp01(1 - b.drag * dt);
                float rise = b.velocity.y * dt;
                b.transform.position += b.velocity * dt;
                foreach (Collider c in b.GetComponents<Collider>().Where(c => c.enabled && !c.isTrigger))
                {
                    var mine = new Shape(c);
                    float was = mine.centre.y - rise;   // the height of its centre before it moved
                    foreach (Shape o in all)
                        if (o.collider.gameObject != b.gameObject && o.box.max.y <= was && !Ignored(c, o.collider)
                            && Separation(mine, o, out Vector3 n, out _) is float s && s < 0 && n.y > 0.7f)
                        {
                            b.transform.position += Vector3.up * (-s / n.y);
                            Vector3 v = b.velocity, slide = new Vector3(v.x, 0, v.z);
                            b.velocity = slide.normalized * Mathf.Max(0, slide.magnitude - friction * -gravity.y * dt) + Vector3.up * Mathf.Max(0, v.y);
                            mine = new Shape(c);
                        }
                }
            }
            foreach (Rigidbody b in awake)
            {
                b.restedAt = b.transform.position;
                foreach (Collider c in b.GetComponents<Collider>().Where(c => c.enabled && !c.isTrigger))
                {
                    var mine = new Shape(c);
                    foreach (Shape o in all)
                    {
                        if (o.collider.gameObject == b.gameObject || Ignored(c, o.collider) || Separation(mine, o, out Vector3 n, out Vector3 p) > contactOffset) continue;
                        var pair = c.GetInstanceID() < o.collider.GetInstanceID() ? (c.GetInstanceID(), o.collider.GetInstanceID()) : (o.collider.GetInstanceID(), c.GetInstanceID());
                        if (!now.Add(pair) || touching.Contains(pair)) continue;
                        Rigidbody other = o.collider.GetComponent<Rigidbody>();
                        Vector3 relative = b.velocity - (other != null ? other.velocity : Vector3.zero);
                        EngineHost.Deliver(c.gameObject, "OnCollisionEnter", new Collision { collider = o.collider, relativeVelocity = relative, contacts = new[] { new ContactPoint { point = p, normal = n } } });
                        EngineHost.Deliver(o.collider.gameObject, "OnCollisionEnter", new Collision { collider = c, relativeVelocity = -relative, contacts = new[] { new ContactPoint { point = p, normal = -n } } });
                    }
                }
            }
            touching = now;
        }
        static bool Ignored(Collider a, Collider b) { return ignored.Contains((a, b)) || ignored.Contains((b, a)); }

        /// <summary>How far apart two shapes are (below 0: how deep they overlap), with the normal from b towards a and the point
        /// of contact on b's surface. A sphere's centre inside a box comes out at the box's top.</summary>
        static float Separation(Shape a, Shape b, out Vector3 normal, out Vector3 point)
        {
            if (b.round && !a.round) { float s = Separation(b, a, out normal, out point); normal = -normal; return s; }
            float gap = float.NegativeInfinity;
            int axis = 1;
            for (int i = 0; i < 3; i++)
            {
                float g = Mathf.Max(b.box.min[i] - a.box.max[i], a.box.min[i] - b.box.max[i]);
                if (g > gap) { gap = g; axis = i; }
            }
            if (a.round && gap <= contactOffset)
            {
                Vector3 q = b.round ? b.centre : b.box.ClosestPoint(a.centre);
                if ((a.centre - q).sqrMagnitude < 1e-12f) { normal = Vector3.up; point = new Vector3(q.x, b.box.max.y, q.z); return -a.radius - (b.box.max.y - q.y); }
                normal = (a.centre - q).normalized;
                point = q + normal * b.radius;
                return (a.centre - q).magnitude - a.radius - b.radius;
            }
            normal = Vector3.zero;
            normal[axis] = a.box.center[axis] >= b.box.center[axis] ? 1 : -1;
            point = (Vector3.Max(a.box.min, b.box.min) + Vector3.Min(a.box.max, b.box.max)) * 0.5f;
            return gap;
        }
    }

    public class ContactPoint { public Vector3 point, normal; }
    /// <summary>Handed to OnCollisionEnter when two colliders first touch (Physics.Step).</summary>
    public class Collision
    {
        public Collider collider;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts = new ContactPoint[0];
    }

    public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> made = new List<Rigidbody>();   // for the physics step
        public Rigidbody() { made.Add(this); }
        /// <summary>
        /// angularVelocity is never applied to the rotation here, so torque has no effect on how
        /// the body moves.
        /// </summary>
        public Vector3 velocity, angularVelocity;
        public bool isKinematic, useGravity = true;
        public float mass = 1, drag;
        public RigidbodyConstraints constraints;
        internal Vector3 restedAt;   // where the last physics step left it
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force / (mode == ForceMode.Impulse ? mass : 1) : force * Time.fixedDeltaTime / (mode == ForceMode.Force ? mass : 1); }
        /// <summary>
        /// The mode and the mass are ignored here, and the torque is added straight to
        /// angularVelocity. In Unity both affect the result.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += torque; }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(torque, mode); }
        /// <summary>
        /// The position is ignored here, so no turning force is added, unlike Unity, where a force
        /// away from the centre of mass also spins the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) { AddForce(force, mode); }
        public void Sleep() { velocity = angularVelocity = Vector3.zero; }
    }
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static bool Free(Rigidbody2D b) { return b != null && !b.isKinematic && b.simulated && b.gameObject.activeInHierarchy; }
        static Vector3 Flat(Vector3 v) { return new Vector3(v.x, v.y, 0); }

        /// <summary>One step of the 2-D bodies, in x and y. The free ones fall under gravity times their gravityScale, slowed by
        /// their drag; then, over a few passes, each hinge pulls its anchor to its connected body's anchor: a fixed connected body
        /// holds it there, a free one shares the pull and swings about its own hinge to point its anchor at the body hung on it.
        /// Velocities follow the moves.</summary>
        internal static void Step(float dt)
        {
            List<Rigidbody2D> live = EngineHost.Live(Rigidbody2D.made);
            Rigidbody2D[] bodies = live.Where(Free).ToArray();
            if (bodies.Length == 0) return;
            var before = bodies.ToDictionary(b => b, b => b.transform.position);
            foreach (Rigidbody2D b in bodies)
            {
                b.velocity = (b.velocity + gravity * b.gravityScale * dt) * Mathf.Clamp01(1 - b.drag * dt);
                b.transform.position += (Vector3)(b.velocity * dt);
            }
            HingeJoint2D[] hinges = live.Select(b => b.GetComponent<HingeJoint2D>()).Where(j => j != null && j.connectedBody != null && (Free(j.Body) || Free(j.connectedBody))).ToArray();
            for (int pass = 0; pass < 10; pass++)
                foreach (HingeJoint2D j in hinges)
                {
                    Transform a = j.transform, c = j.connectedBody.transform;
                    Vector3 p = a.TransformPoint(j.anchor), q = c.TransformPoint(j.connectedAnchor);
                    if (!Free(j.connectedBody)) { a.position += Flat(q - p); continue; }
                    HingeJoint2D own = c.GetComponent<HingeJoint2D>();
                    Vector3 pivot = own != null ? c.TransformPoint(own.anchor) : c.position, d = Flat(p - pivot);
                    float share = Free(j.Body) ? 0.5f : 1f, stretch = d.magnitude - Flat(q - pivot).magnitude;
                    if (d.magnitude > 1e-6f) { c.position += d.normalized * stretch * share; a.position -= d.normalized * stretch * (1 - share); }
                    pivot = own != null ? c.TransformPoint(own.anchor) : c.position;
                    c.RotateAround(pivot, Vector3.forward, Vector2.SignedAngle(c.TransformPoint(j.connectedAnchor) - pivot, a.TransformPoint(j.anchor) - pivot));
                }
            foreach (Rigidbody2D b in bodies) b.velocity = (Vector2)(b.transform.position - before[b]) / dt;
        }
    }
    /// <summary>
    /// No 2-D collisions or triggers are computed here. A Collider2D does nothing in this stub.
    /// </summary>
    public class Collider2D : Component { public bool enabled = true; }
    public class HingeJoint2D : Component
    {
        public Vector2 anchor, connectedAnchor;
        public Rigidbody2D connectedBody;
        internal Rigidbody2D Body { get { return GetComponent<Rigidbody2D>(); } }
    }
    public class Rigidbody2D : Component
    {
        internal static readonly List<Rigidbody2D> made = new List<Rigidbody2D>();   // for the physics step
        public Rigidbody2D() { made.Add(this); }
        public bool isKinematic, simulated = true;
        public Vector2 velocity;
        public float gravityScale = 1, drag;
    }

    public class Mesh : Object, ICloneableAsset
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public void RecalculateBounds() { }
        Object ICloneableAsset.CloneAsset() { return new Mesh { vertices = (Vector3[])vertices.Clone(), triangles = (int[])triangles.Clone(), uv = (Vector2[])uv.Clone(), name = name }; }
    }
    public class MeshFilter : Component
    {
        Mesh own;
        public Mesh sharedMesh;
        public Mesh mesh { get { if (own == null) own = sharedMesh == null ? new Mesh() : (Mesh)((ICloneableAsset)sharedMesh).CloneAsset(); sharedMesh = own; return own; } set { own = sharedMesh = value; } }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
    }
    /// <summary>Holds its pixels for real; PNG goes through StbImageSharp and StbImageWriteSharp.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Init(width, height); this.format = format; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
        void Init(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
        /// <summary>
        /// Coordinates outside the texture are always clamped to its edge here, whatever its
        /// wrapMode. Unity repeats them when the wrap mode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) { x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); return pixels[y * width + x]; }
        /// <summary>
        /// The mip level is ignored here, so the full-size pixels always come back.
        /// </summary>
        public Color[] GetPixels(int miplevel = 0) { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return r;
        }
        public void SetPixels(Color[] colors, int miplevel = 0) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }
        public bool Resize(int w, int h) { Init(w, h); return true; }
        public bool Resize(int w, int h, TextureFormat f, bool mipmap) { format = f; return Resize(w, h); }
        /// <summary>
        /// Apply does nothing here, because the pixels are read directly, with no GPU copy to
        /// update as Unity has.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool LoadImage(byte[] data)
        {
            try
            {
                var img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                Init(img.Width, img.Height);
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                    {
                        int s = ((height - 1 - y) * width + x) * 4;
                        pixels[y * width + x] = new Color(img.Data[s] / 255f, img.Data[s + 1] / 255f, img.Data[s + 2] / 255f, img.Data[s + 3] / 255f);
                    }
                return true;
            }
            catch (Exception) { return false; }
        }
        /// <summary>An RGB24 texture has no alpha: its PNG is RGB.</summary>
        public byte[] EncodeToPNG()
        {
            int n = format == TextureFormat.RGB24 ? 3 : 4;
            var data = new byte[width * height * n];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    int d = ((height - 1 - y) * width + x) * n;
                    data[d] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.r) * 255); data[d + 1] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.g) * 255);
                    data[d + 2] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.b) * 255); if (n == 4) data[d + 3] = (byte)Mathf.RoundToInt(Mathf.Clamp01(c.a) * 255);
                }
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, n == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }
    }
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(Texture2D tex) { return tex.EncodeToPNG(); }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The game only names this namespace (a using directive); it calls none of its members.</summary>
    public static class SceneManager { }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
    public class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
    }
    public struct NavMeshHit { public Vector3 position; public bool hit; public float distance; }
    /// <summary>The level's baked walkable areas, as the host registers them: rectangles of the ground (x, z) at height 0 that do
    /// not overlap, each with its area index. A path runs inside the areas of its mask, round their corners, to the point of
    /// those areas nearest its target (partial when that is not the target).</summary>
    public static class NavMesh
    {
        static readonly List<(Rect ground, int area)> areas = new List<(Rect, int)>();
        internal static void Clear() { areas.Clear(); }
        internal static void Add(Rect ground, int area) { areas.Add((ground, area)); }
        static List<Rect> Of(int mask) { return areas.Where(a => (mask & 1 << a.area) != 0).Select(a => a.ground).ToList(); }
        static Vector2 Flat(Vector3 v) { return new Vector2(v.x, v.z); }
        static Vector3 Ground(Vector2 v) { return new Vector3(v.x, 0, v.y); }
        static bool Nearest(Vector2 p, List<Rect> rects, out Vector2 nearest)
        {
            nearest = p;
            float best = float.PositiveInfinity;
            foreach (Rect r in rects)
            {
                var c = new Vector2(Mathf.Clamp(p.x, r.xMin, r.xMax), Mathf.Clamp(p.y, r.yMin, r.yMax));
                if ((c - p).sqrMagnitude < best) { best = (c - p).sqrMagnitude; nearest = c; }
            }
            return best < float.PositiveInfinity;
        }
        /// <summary>Whether the segment lies inside the rectangles: the stretches of it each one holds cover it end to end.</summary>
        static bool Inside(Vector2 a, Vector2 b, List<Rect> rects)
        {
            var spans = new List<(float from, float to)>();
            foreach (Rect r in rects)
            {
                float t0 = 0, t1 = 1;
                for (int i = 0; i < 2 && t0 <= t1; i++)
                {
                    float lo = i == 0 ? r.xMin : r.yMin, hi = i == 0 ? r.xMax : r.yMax, d = b[i] - a[i];
                    if (Mathf.Abs(d) < 1e-6f) { if (a[i] < lo || a[i] > hi) t1 = -1; continue; }
                    float u = (lo - a[i]) / d, v = (hi - a[i]) / d;
                    t0 = Mathf.Max(t0, Mathf.Min(u, v)); t1 = Mathf.Min(t1, Mathf.Max(u, v));
                }
                if (t0 <= t1) spans.Add((t0, t1));
            }
            float reach = 0;
            foreach (var s in spans.OrderBy(s => s.from)) if (s.from <= reach + 1e-4f) reach = Mathf.Max(reach, s.to);
            return reach >= 1 - 1e-4f;
        }
        /// <summary>The shortest way from a to b inside the rectangles, through their corners (Dijkstra over a, b and the corners).</summary>
        static List<Vector2> Route(Vector2 a, Vector2 b, List<Rect> rects)
        {
            var nodes = new List<Vector2> { a, b };
            foreach (Rect r in rects) nodes.AddRange(new[] { r.min, r.max, new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMin) });
            var dist = nodes.Select(n => float.PositiveInfinity).ToArray();
            var from = new int[nodes.Count];
            var done = new bool[nodes.Count];
            dist[0] = 0;
            for (int u = 0; u >= 0 && u != 1; )
            {
                done[u] = true;
                for (int v = 0; v < nodes.Count; v++)
                {
                    float d = dist[u] + (nodes[v] - nodes[u]).magnitude;
                    if (!done[v] && d < dist[v] && Inside(nodes[u], nodes[v], rects)) { dist[v] = d; from[v] = u; }
                }
                u = -1;
                for (int v = 0; v < nodes.Count; v++) if (!done[v] && dist[v] < float.PositiveInfinity && (u < 0 || dist[v] < dist[u])) u = v;
            }
            if (float.IsPositiveInfinity(dist[1])) return null;
            var way = new List<Vector2>();
            for (int v = 1; v != 0; v = from[v]) way.Insert(0, nodes[v]);
            way.Insert(0, a);
            return way;
        }
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            if (!Nearest(Flat(sourcePosition), Of(areaMask), out Vector2 n) || Vector3.Distance(Ground(n), sourcePosition) > maxDistance) return false;
            hit = new NavMeshHit { position = Ground(n), hit = true, distance = Vector3.Distance(Ground(n), sourcePosition) };
            return true;
        }
        public static bool CalculatePath(Vector3 source, Vector3 target, int areaMask, NavMeshPath path)
        {
            List<Rect> rects = Of(areaMask);
            List<Vector2> way = null;
            Vector2 to = Flat(target);
            if (Nearest(Flat(source), rects, out Vector2 from) && Nearest(Flat(target), rects, out to)) way = Route(from, to, rects);
            path.corners = way == null ? new Vector3[0] : way.Select(Ground).ToArray();
            path.status = way == null ? NavMeshPathStatus.PathInvalid : (to - Flat(target)).magnitude < 1e-3f ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathPartial;
            return way != null;
        }
    }
    public class NavMeshObstacle : Behaviour { }
    /// <summary>Follows its path (NavMesh.CalculatePath in its areaMask) at its speed, turning towards where it goes, so it stays
    /// inside its areas and stops at their edge; disabled, it loses its path (as Unity's does).</summary>
    public class NavMeshAgent : Behaviour
    {
        static NavMeshAgent()
        {
            EngineHost.NavMeshTick += () =>
            {
                foreach (NavMeshAgent a in Object.FindObjectsOfType<NavMeshAgent>()) a.Move(Time.deltaTime);
            };
        }
        Vector3[] corners = new Vector3[0];
        int next;
        bool stopped;
        public float speed = 3.5f, stoppingDistance;
        public bool updateRotation = true, updatePosition = true;
        public int areaMask = -1;
        /// <summary>
        /// Setting velocity only stores the value here, and the next Move overwrites it. In Unity,
        /// setting it steers the agent for that frame.
        /// </summary>
        public Vector3 velocity { get; set; }
        public bool hasPath { get; private set; }
        /// <summary>
        /// The path is computed inside SetDestination, so this is always false. In Unity it can
        /// stay true until the path is computed.
        /// </summary>
        public bool pathPending { get { return false; } }
        /// <summary>
        /// isStopped zeroes the velocity at once, where a Unity agent would slow down to a stop.
        /// </summary>
        public bool isStopped { get { return stopped; } set { stopped = value; if (value) velocity = Vector3.zero; } }
        public Vector3 destination { get { return hasPath ? corners[corners.Length - 1] : transform.position; } set { SetDestination(value); } }
        public float remainingDistance
        {
            get
            {
                if (!hasPath) return 0f;
                float d = next < corners.Length ? Vector3.Distance(Flat(transform.position), Flat(corners[next])) : 0f;
                for (int i = next; i + 1 < corners.Length; i++) d += Vector3.Distance(corners[i], corners[i + 1]);
                return d;
            }
        }
        static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }
        public bool SetDestination(Vector3 dest)
        {
            var p = new NavMeshPath();
            hasPath = CalculatePath(dest, p);
            corners = p.corners; next = 0; stopped = false;
            return hasPath;
        }
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath p) { return NavMesh.CalculatePath(transform.position, targetPosition, areaMask, p); }
        public void Stop() { isStopped = true; }
        public void Resume() { stopped = false; }
        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }
        void OnDisable() { ResetPath(); } // switched off, the agent leaves the crowd and forgets its path
        void Move(float dt)
        {
            if (!hasPath || stopped || !enabled) { velocity = Vector3.zero; return; }
            float left = remainingDistance;
            if (left <= Mathf.Max(stoppingDistance, 1e-4f)) { velocity = Vector3.zero; if (left <= 1e-4f) hasPath = false; return; }
            Vector3 start = transform.position, at = start;
            // The agent always moves at full speed along the straight legs between corners, with
            // no acceleration. Each step can pass several corners: for example, with speed 3.5 and
            // a 0.5 s frame it walks 1.75, so a 1.0 leg is finished and 0.75 more is walked along
            // the next one.
            for (float step = Mathf.Min(speed * dt, left); step > 0 && next < corners.Length; )
            {
                Vector3 to = Flat(corners[next]) - Flat(at);
                if (to.magnitude > step) { at += to.normalized * step; break; }
                at += to; step -= to.magnitude; next++;
            }
            Vector3 move = at - start;
            velocity = dt > 0 ? move / dt : Vector3.zero;
            if (updatePosition) transform.position = at;
            // The agent faces its move at once, where Unity turns it gradually at the agent's
            // angularSpeed.
            if (updateRotation && move.sqrMagnitude > 1e-12f) transform.rotation = Quaternion.LookRotation(move);
        }
    }
}
