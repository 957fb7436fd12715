// Stand-in for UnityEngine's object model (plain replacement of the engine; only the members the game calls):
// objects and components, the transform tree, tags and Find, SendMessage as Unity does it, the frame with its
// callbacks, coroutines and time, and EngineHost, the host's own surface (scenes, levels, prefabs, frames, input).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's object model in plain C#. A global list holds the scene's objects, and
    /// each object holds components. EngineHost finds their lifecycle methods (Awake, OnEnable,
    /// Start, Update and the rest) by name through reflection and calls them. A host drives time
    /// with EngineHost.Step, which advances the clock and runs Start calls, fixed updates, updates,
    /// coroutines and late updates, then carries out due destroys and any requested level load.
    /// Behaviours made inside Build or Instantiate are not awoken until the outermost build ends,
    /// so their fields are set first. Destroyed objects compare equal to null through the
    /// overloaded operators.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objName = "";
        public virtual string name { get { return objName; } set { objName = value; } }
        public HideFlags hideFlags;
        public int GetInstanceID() { return id; }
        /// <summary>
        /// This gives the short type name, as in "Cube (GameObject)", where Unity gives the full
        /// one, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object obj ? this == obj : o == null && destroyed; }
        public override int GetHashCode() { return id; }

        public static Object Instantiate(Object original) { return EngineHost.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)EngineHost.Clone(original, position, rotation, null); }
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj != null) EngineHost.destroyQueue.Add((obj, Time.time + t)); }
        /// <summary>
        /// Called on a child, this stub marks that child's root to be kept across level loads.
        /// Unity keeps only root objects and logs a warning for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineHost.scene.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return result is Object[] objs ? objs : found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, keepOnLoad, isPrefab;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            EngineHost.scene.Add(this);
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool inScene) { this.name = name; if (inScene) EngineHost.scene.Add(this); }
        internal void SetTransform(Transform t) { transform = t; }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && !isPrefab && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }
        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (wasActive != activeInHierarchy) EngineHost.ActiveChanged(this, !wasActive);
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type) && transform != null && !(transform is RectTransform) && type != typeof(Transform))
            {
                var rt = (Transform)Activator.CreateInstance(type, true);
                rt.gameObject = this; rt.localPosition = transform.localPosition; rt.localRotation = transform.localRotation; rt.localScale = transform.localScale;
                Transform old = transform, p = old.parent;
                components[components.IndexOf(old)] = rt; SetTransform(rt);
                foreach (Transform child in old.children.ToArray()) { child.SetParentRaw(rt); }
                if (p != null) { p.children[p.children.IndexOf(old)] = rt; rt.SetParentRaw(p, false); }
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            EngineHost.Deserialize(c);
            c.gameObject = this;
            if (c is Transform t) { SetTransform(t); }
            components.Add(c);
            EngineHost.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }
        public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
        public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            foreach (Transform t in transform.SelfAndDescendants())
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents(type));
            return list.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.parent) { Component c = t.gameObject.GetComponent(type); if (c != null) return c; }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!EngineHost.Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split('/');
                foreach (GameObject root in EngineHost.scene.Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return EngineHost.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that no object carries gives null here, and an empty array from
        /// FindGameObjectsWithTag. Unity throws for a tag not defined in its tag list, and also
        /// rejects such a tag when it is assigned.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return EngineHost.scene.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineHost.scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObject != null && gameObject.activeInHierarchy && awoken) EngineHost.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        internal bool awoken, started;
        public bool isActiveAndEnabled { get { return enabledValue && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<(string method, float at, float repeat)> invokes = new List<(string, float, float)>();

        public static void print(object message) { Debug.Log(message); }
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step(Coroutine.Phase.Update);
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName, value, out bool withArg);
            var routine = m?.Invoke(this, withArg ? new[] { value } : null) as IEnumerator;
            if (routine == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            Coroutine co = StartCoroutine(routine);
            co.methodName = methodName;
            return co;
        }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToArray()) c.Stop(); }
        public void CancelInvoke() { invokes.Clear(); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// The value starts as true, so a coroutine that yields this operation resumes on the next
        /// frame. Unity's operation reports false until its work has finished.
        /// </summary>
        public bool isDone { get; internal set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, Fixed, EndOfFrame }
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly IEnumerator root;
        internal string methodName;
        object waitingOn;
        Phase wakePhase = Phase.Update;
        float wakeTime;
        int startedFrame;
        public bool finished { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }
        internal void Stop() { finished = true; stack.Clear(); owner.coroutines.Remove(this); }

        bool Ready(Phase phase)
        {
            if (phase != wakePhase) return false;
            if (phase == Phase.Update && startedFrame == Time.frameCount) return false;
            if (Time.time < wakeTime) return false;
            if (waitingOn is Coroutine c && !c.finished) return false;
            if (waitingOn is AsyncOperation op && !op.isDone) return false;
            return true;
        }

        internal void Resume(Phase phase) { if (!finished && Ready(phase)) Step(phase); }

        internal void Step(Phase phase)
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (finished) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                waitingOn = y; wakePhase = Phase.Update; wakeTime = 0; startedFrame = Time.frameCount;
                switch (y)
                {
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w: wakeTime = Time.time + w.seconds; break;
                    case WaitForFixedUpdate _: wakePhase = Phase.Fixed; startedFrame = -1; break;
                    case WaitForEndOfFrame _: wakePhase = Phase.EndOfFrame; startedFrame = -1; break;
                    case Coroutine c when c.finished: break;
                }
                return;
            }
            finished = true;
            owner.coroutines.Remove(this);
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy) EngineHost.ActiveChanged(gameObject, !wasActive);
        }
        internal void SetParentRaw(Transform p, bool addChild = true) { parentValue = p; if (addChild) p?.children.Add(this); }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        /// <summary>
        /// On an object with no parent, this stub returns at once and GetSiblingIndex gives 0.
        /// Unity reorders the scene's root objects and reports the object's place among them.
        /// </summary>
        public void SetSiblingIndex(int index) { if (parentValue == null) return; parentValue.children.Remove(this); parentValue.children.Insert(Math.Min(index, parentValue.children.Count), this); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public int GetSiblingIndex() { return parentValue == null ? 0 : parentValue.children.IndexOf(this); }
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform c in children.ToArray()) foreach (Transform d in c.SelfAndDescendants()) yield return d;
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentValue == null ? inParent : parentValue.TransformPoint(inParent);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public void Translate(Vector3 t, Space relativeTo = Space.Self) { position += relativeTo == Space.World ? t : TransformDirection(t); }
        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) { Translate(new Vector3(x, y, z), relativeTo); }
        public void Rotate(Vector3 euler, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Rotate(new Vector3(x, y, z), relativeTo); }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    public class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector2 sizeDelta, pivot = new Vector2(0.5f, 0.5f), anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);
        /// <summary>Its size: sizeDelta, plus the part of the parent's size its anchors span (a stretched element follows its parent).</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta + (parent is RectTransform p ? Vector2.Scale(anchorMax - anchorMin, p.rect.size) : Vector2.zero);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }

    public static class Time
    {
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime, realtimeSinceStartup, timeSinceLevelLoad;
        public static float fixedDeltaTime = 0.02f, timeScale = 1f, maximumDeltaTime = 0.333f;
        public static float fixedTime;
        public static int frameCount;
    }

    /// <summary>The host's part: the scene, the level builders, prefabs, frames and input. The game's files never call it.</summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<(string name, Action build)> levels = new List<(string, Action)>();
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        static readonly List<Behaviour> pendingAwake = new List<Behaviour>();
        static int building;
        static object pendingLevel;
        public static readonly List<string> errors = new List<string>();
        /// <summary>The project's Resources folders, where Resources.Load finds text and PNG files.</summary>
        public static readonly List<string> resourceFolders = new List<string>();
        public static readonly List<string> log = new List<string>();
        public static bool echo;

        /// <summary>Clears the whole engine: scene, levels, prefabs, time, input, screen. PlayerPrefs are kept in their file.
        /// The old run's objects are gone (== null), as at the program's end.</summary>
        public static void Reset()
        {
            foreach (GameObject go in scene) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            scene.Clear(); destroyQueue.Clear(); levels.Clear(); prefabs.Clear(); pendingAwake.Clear(); errors.Clear(); log.Clear();
            building = 0; pendingLevel = null;
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = Time.timeSinceLevelLoad = Time.fixedTime = 0;
            Time.timeScale = 1; Time.frameCount = 0;
            Application.loadedLevel = 0; Application.loadedLevelName = ""; Application.openedURL = null; Application.quitRequested = false; Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; Handheld.playedMovie = null;
            Input.ResetState(); Screen.width = 1024; Screen.height = 768;
            AI.NavMesh.Clear(); Physics.Clear(); Camera.ForgetSeen(); Renderer.made.Clear(); Rigidbody.made.Clear(); Rigidbody2D.made.Clear();
            PlayerPrefs.Reload();
        }

        public static void RegisterLevel(string name, Action build) { levels.Add((name, build)); }
        /// <summary>Keeps a GameObject out of the scene as a prefab; with a path, Resources.Load finds it there.</summary>
        public static T Prefab<T>(T obj, string resourcesPath = null) where T : Object
        {
            if (obj is GameObject go) { foreach (Transform t in go.transform.SelfAndDescendants()) { scene.Remove(t.gameObject); } go.isPrefab = true; }
            if (resourcesPath != null) prefabs[resourcesPath] = obj;
            return obj;
        }
        /// <summary>Builds objects as a scene does: Awake and OnEnable run when the build is over, after the fields are set.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); } finally { building--; }
            if (building == 0) FlushAwake();
        }
        public static void LoadLevel(string name) { Application.LoadLevel(name); ApplyPendingLevel(); }

        public static void Step(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt; Time.deltaTime = Math.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
            Time.unscaledTime += dt; Time.realtimeSinceStartup += dt; Time.time += Time.deltaTime; Time.timeSinceLevelLoad += Time.deltaTime;
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate, the physics step and fixed-phase coroutines run exactly once per Step,
            // with deltaTime set to fixedDeltaTime. Unity runs as many fixed steps as fit in the
            // elapsed time, which can be none or several. With dt = 1/60 and fixedDeltaTime =
            // 0.02, this stub runs 60 fixed steps per simulated second where Unity runs 50.
            if (Time.timeScale > 0)
            {
                Time.fixedTime = Time.time;
                float saved = Time.deltaTime; Time.deltaTime = Time.fixedDeltaTime;
                ForEachBehaviour(b => Call(b, "FixedUpdate"));
                Physics.Step(Time.deltaTime);
                Physics2D.Step(Time.deltaTime);
                ForEachCoroutine(c => c.Resume(Coroutine.Phase.Fixed));
                Time.deltaTime = saved;
            }
            // The canvases are laid over the screen and the event system takes the pointers to them before the scripts' Update.
            foreach (Canvas c in Object.FindObjectsOfType<Canvas>()) c.Place();
            if (EventSystems.EventSystem.current != null && EventSystems.EventSystem.current.isActiveAndEnabled) EventSystems.EventSystem.current.Process();
            ForEachBehaviour(b => Call(b, "Update"));
            ForEachBehaviour(b => { if (b is MonoBehaviour m) RunInvokes(m); });
            ForEachCoroutine(c => c.Resume(Coroutine.Phase.Update));
            NavMeshTick();
            ForEachBehaviour(b => Call(b, "LateUpdate"));
            Camera.SendVisibility();
            ForEachCoroutine(c => c.Resume(Coroutine.Phase.EndOfFrame));
            foreach (var d in destroyQueue.ToArray()) if (d.at <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            ApplyPendingLevel();
        }
        public static void Run(float seconds, float dt = 1f / 60f) { for (float t = 0; t < seconds - 1e-4f; t += dt) Step(dt); }
        public static bool RunUntil(Func<bool> done, float maxSeconds = 30f, float dt = 1f / 60f)
        {
            for (float t = 0; t < maxSeconds; t += dt) { if (done()) return true; Step(dt); }
            return done();
        }

        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetMouse(Vector3 position, bool buttonDown) { Input.mousePosition = position; Input.mouseHeld = buttonDown; }
        public static void SetTouches(params Touch[] touches) { Input.touchList = touches; }
        public static void SetKey(KeyCode key, bool down) { if (down) Input.keysHeld.Add(key); else Input.keysHeld.Remove(key); }
        public static void SetInternet(NetworkReachability r) { Application.internetReachability = r; }
        /// <summary>Registers a walkable area of the level's baked navmesh: a rectangle of the ground (x, z) and its area index.</summary>
        public static void AddNavMeshArea(Rect ground, int area) { AI.NavMesh.Add(ground, area); }
        public static void SetDataPath(string path) { Application.persistentDataPath = path; PlayerPrefs.Reload(); }
        public static System.Collections.Generic.IEnumerable<GameObject> Objects { get { return scene.ToArray(); } }

        internal static Action NavMeshTick = () => { };

        /// <summary>The components of a kind on the scene's active objects (the engine's own look-ups).</summary>
        internal static List<T> Live<T>()
        {
            var found = new List<T>();
            foreach (GameObject go in scene)
                if (go.activeInHierarchy) foreach (Component c in go.components) if (c is T t && !c.destroyed) found.Add(t);
            return found;
        }
        /// <summary>The live ones of the components a kind keeps as they are made (what the engine steps each frame).</summary>
        internal static List<T> Live<T>(List<T> made) where T : Component
        {
            made.RemoveAll(c => c.destroyed);
            return made.Where(c => c.gameObject != null && c.gameObject.activeInHierarchy).ToList();
        }

        static void ForEachBehaviour(Action<Behaviour> act)
        {
            foreach (GameObject go in scene.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is Behaviour b && b.enabled && !b.destroyed && b.started && go.activeInHierarchy) act(b);
            }
        }
        static void ForEachCoroutine(Action<Coroutine> act)
        {
            foreach (GameObject go in scene.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour m && !m.destroyed) foreach (Coroutine co in m.coroutines.ToArray()) act(co);
        }
        static void RunInvokes(MonoBehaviour m)
        {
            foreach (var inv in m.invokes.ToArray())
            {
                if (Time.time < inv.at) continue;
                m.invokes.Remove(inv);
                if (inv.repeat > 0) m.invokes.Add((inv.method, inv.at + inv.repeat, inv.repeat));
                Call(m, inv.method);
            }
        }
        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (GameObject go in scene.ToArray())
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Component c in go.components.ToArray())
                        if (c is Behaviour b && b.awoken && !b.started && b.enabled && !b.destroyed && go.activeInHierarchy)
                        {
                            b.started = true; any = true;
                            Call(b, "Start");
                        }
                }
                if (!any) return;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is Behaviour b) || c.gameObject.isPrefab || !scene.Contains(c.gameObject)) return;
            if (building > 0 || !c.gameObject.activeInHierarchy) { pendingAwake.Add(b); return; }
            Awaken(b);
        }
        static void Awaken(Behaviour b)
        {
            if (b.awoken || b.destroyed) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }
        static void FlushAwake()
        {
            foreach (Behaviour b in pendingAwake.ToArray())
                if (b.gameObject.activeInHierarchy) { pendingAwake.Remove(b); Awaken(b); }
        }
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToArray())
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (!(c is Behaviour b)) continue;
                    if (nowActive && t.gameObject.activeInHierarchy)
                    {
                        if (!b.awoken) { if (building > 0) continue; pendingAwake.Remove(b); Awaken(b); }
                        else if (b.enabled) Call(b, "OnEnable");
                    }
                    else if (!nowActive && b.awoken)
                    {
                        if (b.enabled) Call(b, "OnDisable");
                        if (b is MonoBehaviour m) m.StopAllCoroutines();
                    }
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToArray())
                {
                    foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c);
                    t.gameObject.destroyed = true;
                    scene.Remove(t.gameObject);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b && b.awoken)
            {
                if (b.enabled && c.gameObject.activeInHierarchy) Call(b, "OnDisable");
                if (b is MonoBehaviour m) { m.StopAllCoroutines(); m.CancelInvoke(); }
                Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        static void ApplyPendingLevel()
        {
            if (pendingLevel == null) return;
            object which = pendingLevel; pendingLevel = null;
            int index = which is int i ? i : levels.FindIndex(l => l.name == (string)which);
            if (index < 0 || index >= levels.Count) { Debug.LogError("Level '" + which + "' couldn't be loaded because it has not been added to the build settings."); return; }
            foreach (GameObject go in scene.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            Application.loadedLevel = index; Application.loadedLevelName = levels[index].name;
            Time.timeSinceLevelLoad = 0;
            AI.NavMesh.Clear();
            Build(levels[index].build);
        }
        internal static void RequestLevel(object which) { pendingLevel = which; }

        internal static void Call(Behaviour b, string method)
        {
            MethodInfo m = FindMethod(b.GetType(), method, null, out _);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new object[m.GetParameters().Length]);
                if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>SendMessage as Unity does it: every component of the object with a method of that name, public or not.</summary>
        internal static bool Deliver(GameObject go, string methodName, object value)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                MethodInfo m = FindMethod(c.GetType(), methodName, value, out bool withArg);
                if (m == null) continue;
                any = true;
                object[] args = m.GetParameters().Length == 0 ? null : withArg ? new[] { value } : null;
                if (m.GetParameters().Length > 0 && !withArg)
                {
                    Debug.LogError("Failed to call function " + methodName + " of class " + c.GetType().Name + ": it requires an argument of type " + m.GetParameters()[0].ParameterType.Name);
                    continue;
                }
                try
                {
                    object r = m.Invoke(c, args);
                    if (r is IEnumerator e) mb.StartCoroutine(e);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            return any;
        }

        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        internal static MethodInfo FindMethod(Type type, string name, object value, out bool withArg)
        {
            if (!methodCache.TryGetValue((type, name), out MethodInfo[] ms))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
                methodCache[(type, name)] = ms = list.ToArray();
            }
            withArg = false;
            if (value != null)
                foreach (MethodInfo m in ms)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length >= 1 && ps[0].ParameterType.IsInstanceOfType(value) && ps.Skip(1).All(p => p.IsOptional)) { withArg = true; return m; }
                }
            MethodInfo none = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (none != null) return none;
            MethodInfo one = ms.FirstOrDefault(m => m.GetParameters().Length == 1);
            if (one != null && value == null && !one.GetParameters()[0].ParameterType.IsValueType) { withArg = true; return one; }
            return one;
        }

        /// <summary>As Unity's serializer leaves a new script: inspector arrays, lists, strings and serializable classes are never null.</summary>
        internal static void Deserialize(object obj, int depth = 0)
        {
            if (obj.GetType().Namespace != null && obj.GetType().Namespace.StartsWith("UnityEngine") || depth > 5) return;
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.GetValue(obj) != null) continue;
                Type t = f.FieldType;
                if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsSerializable && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(t))
                {
                    object v = Activator.CreateInstance(t);
                    f.SetValue(obj, v);
                    Deserialize(v, depth + 1);
                }
            }
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // An object that is neither a GameObject, a component nor an ICloneableAsset comes
            // back as the same instance. Unity's Instantiate returns a new copy of it, such as a
            // ScriptableObject.
            if (source == null) return original is ICloneableAsset a ? a.CloneAsset() : original;
            var map = new Dictionary<object, object>();
            building++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                copy.name = source.name + "(Clone)";
                copy.isPrefab = false;
                if (parent != null) copy.transform.SetParent(parent, false);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
                foreach (var pair in map) if (pair.Key is Component) RemapFields(pair.Value, map);
            }
            finally { building--; }
            if (building == 0) FlushAwake();
            return original is Component oc ? (Object)map[oc] : copy;
        }
        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer, activeSelfValue = src.activeSelfValue, hideFlags = src.hideFlags };
            map[src] = go;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                CopyFields(c, cc);
                cc.gameObject = go;
                if (cc is Transform t) { t.children.Clear(); go.SetTransform(t); t.SetParentRaw(null); }
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cgo = CloneTree(child.gameObject, map);
                cgo.transform.SetParentRaw(go.transform);
            }
            foreach (Component cc in go.components) ComponentAdded(cc);
            return go;
        }
        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly || f.DeclaringType.Namespace != "UnityEngine") yield return f;
        }
        static void CopyFields(object src, object dst)
        {
            foreach (FieldInfo f in AllFields(src.GetType()))
            {
                if (f.Name.Contains("<gameObject>") || f.Name == "coroutines" || f.Name == "invokes" || f.Name == "children" || f.Name == "parentValue") continue;
                if (f.Name == "awoken" || f.Name == "started") continue;
                object v = f.GetValue(src);
                if (v is Array arr && !(v is string)) v = arr.Clone();
                else if (v is IList list && v.GetType().IsGenericType && f.FieldType.IsGenericType && !f.IsInitOnly)
                    v = Activator.CreateInstance(v.GetType(), list);
                else if (v is ICloneableAsset asset && src is Component && f.DeclaringType.Namespace == "UnityEngine") v = asset.CloneAsset();
                f.SetValue(dst, v);
            }
        }
        static void RemapFields(object obj, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in AllFields(obj.GetType()))
            {
                if (f.Name == "parentValue" || f.Name == "children") continue;
                object v = f.GetValue(obj);
                if (v == null) continue;
                if (map.TryGetValue(v, out object m)) f.SetValue(obj, m);
                else if (v is Events.IRemappableEvent ev) f.SetValue(obj, ev.Remap(o => map.TryGetValue(o, out object mo) ? mo : o));
                else if (v is Array arr && arr.Rank == 1)
                    for (int i = 0; i < arr.Length; i++) { object e = arr.GetValue(i); if (e != null && map.TryGetValue(e, out object me)) arr.SetValue(me, i); }
                else if (v is IList list && v.GetType().IsGenericType)
                    for (int i = 0; i < list.Count; i++) { object e = list[i]; if (e != null && map.TryGetValue(e, out object me)) list[i] = me; }
            }
        }

        internal static void Log(string kind, object message)
        {
            string s = kind + message;
            log.Add(s);
            if (kind != "") errors.Add(s);
            if (echo) Console.Error.WriteLine(s);
        }
    }

    /// <summary>Assets (materials, meshes, textures) that a copied component gets its own copy of.</summary>
    internal interface ICloneableAsset { Object CloneAsset(); }
}
