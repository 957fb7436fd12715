// Stand-in for UnityEngine's sound, drawing, particle, light, animation and UI classes: they only hold their values (plain replacement of the engine; only the members the game calls),
// except the interface's canvases, event system and horizontal layout, which place and deliver taps for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // ---- drawing ----
    public class Material : Object, ICloneableAsset
    {
        Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        Dictionary<string, float> _floats = new Dictionary<string, float>();
        Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<string, Color>(source._colors); _floats = new Dictionary<string, float>(source._floats);
            _textures = new Dictionary<string, Texture>(source._textures); _offsets = new Dictionary<string, Vector2>(source._offsets); _scales = new Dictionary<string, Vector2>(source._scales);
        }
        Object ICloneableAsset.CloneAsset() => new Material(this);
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public Vector2 mainTextureScale { get => GetTextureScale("_MainTex"); set => SetTextureScale("_MainTex", value); }
        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) => _colors.TryGetValue(name, out var v) ? v : Color.white;
        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out var v) ? v : 0f;
        public void SetTexture(string name, Texture value) => _textures[name] = value;
        public Texture GetTexture(string name) => _textures.TryGetValue(name, out var v) ? v : null;
        public void SetTextureOffset(string name, Vector2 value) => _offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => _offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => _scales[name] = value;
        public Vector2 GetTextureScale(string name) => _scales.TryGetValue(name, out var v) ? v : Vector2.one;
    }

    public class Sprite : Object { }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Math.Abs(denom) < 1e-6f) return false;
            float distance = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            return distance >= 0f && rect.rect.Contains(rect.InverseTransformPoint(ray.GetPoint(distance)));
        }
    }

    /// <summary>A screen-space canvas: the engine lays its RectTransform over the whole screen in pixels, at the screen's own
    /// points (no camera: overlay) or planeDistance before its camera, scaled to that camera's view.</summary>
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public float planeDistance = 100f;
        internal void Place()
        {
            if (!(transform is RectTransform rt)) return;
            Camera cam = worldCamera;
            float scale = cam == null ? 1f : 2f * (cam.orthographic ? cam.orthographicSize : planeDistance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad)) / Screen.height;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.rotation = cam == null ? Quaternion.identity : cam.transform.rotation;
            rt.position = cam == null ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0) : cam.transform.position + cam.transform.forward * planeDistance;
            Vector3 ps = rt.parent != null ? rt.parent.lossyScale : Vector3.one;
            rt.localScale = new Vector3(scale / ps.x, scale / ps.y, scale / ps.z);
        }
    }

    public class Renderer : Component
    {
        internal static readonly List<Renderer> made = new List<Renderer>();   // for the visibility sweep
        public Renderer() { made.Add(this); }
        Material _material;
        Bounds? _bounds;
        public bool enabled { get; set; } = true;
        public Material material { get => _material ??= new Material(); set => _material = value; }
        /// <summary>
        /// With no bounds assigned, this stub returns a box at the transform's position sized by
        /// its lossyScale. Unity computes renderer bounds from the mesh.
        /// </summary>
        public Bounds bounds { get => _bounds ?? new Bounds(transform.position, transform.lossyScale); set => _bounds = value; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
    }

    public class Halo : Behaviour { }

    // ---- legacy GUI layer ----
    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset { get; set; }
        public bool HitTest(Vector3 screenPosition)
        {
            if (!isActiveAndEnabled) return false;
            Vector3 p = transform.position, s = transform.localScale;
            Rect inset = pixelInset;
            return new Rect(p.x * Screen.width + inset.x, p.y * Screen.height + inset.y, s.x * Screen.width + inset.width, s.y * Screen.height + inset.height).Contains(screenPosition);
        }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public static class Handheld
    {
        public static string playedMovie { get; internal set; }
        /// <summary>
        /// This stub only records the path and returns true. Unity plays the movie full screen.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { playedMovie = path; return true; }
    }

    public static class Gizmos
    {
        /// <summary>
        /// Empty in this stub; Unity draws the icon in the scene view.
        /// </summary>
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }

    // ---- particles ----
    public class ParticleSystem : Component
    {
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public float startLifetime { get; set; } = 5f;
        /// <summary>
        /// Emits nothing in this stub, unlike Unity, which spawns the given number of particles.
        /// </summary>
        public void Emit(int count) { }
    }

    public class ParticleEmitter : Component
    {
        /// <summary>
        /// Does nothing in this stub; Unity advances the emitter's particles by the given time.
        /// </summary>
        public void Simulate(float deltaTime) { }
    }

    // ---- sound ----
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool _playing, _seeked;
        float _startTime, _startPos, _pos, _oneShotEnd = float.NegativeInfinity;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        float Length => clip != null ? clip.length : 0f;
        float Elapsed => _startPos + (Time.time - _startTime);
        bool Running => _playing && clip != null && (loop || Elapsed < Length);
        public bool isPlaying => Running || Time.time < _oneShotEnd;
        public float time
        {
            get => Running ? (loop && Length > 0f ? Elapsed % Length : Elapsed) : _pos;
            set { if (Running) { _startPos = value; _startTime = Time.time; _seeked = true; } else { _pos = value; } }
        }
        public void Play() { _startPos = Running ? (_seeked ? time : 0f) : _pos; _pos = 0f; _seeked = false; _startTime = Time.time; _playing = true; }
        public void Stop() { _playing = _seeked = false; _pos = 0f; _oneShotEnd = float.NegativeInfinity; }
        public void Pause() { if (Running) _pos = time; _playing = false; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// This stub ignores volumeScale and only extends the time isPlaying reports true; Unity
        /// plays the clip at the scaled volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) _oneShotEnd = Math.Max(_oneShotEnd, Time.time + clip.length); }
        /// <summary>
        /// This stub always fills the buffer with zeros, as silence, where Unity returns the
        /// source's current output samples.
        /// </summary>
        public void GetOutputData(float[] samples, int channel) => Array.Clear(samples, 0, samples.Length);
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();
    }

    // ---- legacy animation ----
    public class AnimationState
    {
        float _time, _startTime, _speed = 1f;
        bool _enabled;
        internal Animation owner;
        public string name { get; set; }
        public float length { get; set; } = 1f;
        public int layer { get; set; }
        public float weight { get; set; }
        public bool enabled { get => _enabled; set { if (value != _enabled) { _time = time; _startTime = Time.time; _enabled = value; } } }
        public float speed { get => _speed; set { _time = time; _startTime = Time.time; _speed = value; } }
        public float time { get => _enabled ? _time + (Time.time - _startTime) * _speed : _time; set { _time = value; _startTime = Time.time; } }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        internal bool isPlaying => _enabled && time < length;
        internal AnimationState CopyFor(Animation a) { var c = (AnimationState)MemberwiseClone(); c.owner = a; return c; }
    }

    public class Animation : Behaviour
    {
        List<AnimationState> _states = new List<AnimationState>();
        List<AnimationState> States { get { for (int i = 0; i < _states.Count; i++) if (_states[i].owner != this) _states[i] = _states[i].CopyFor(this); return _states; } }
        public AnimationState this[string name]
        {
            get
            {
                foreach (var s in States) if (s.name == name) return s;
                var state = new AnimationState { name = name, owner = this };
                _states.Add(state);
                return state;
            }
        }
        public bool Play() => States.Count > 0 && Play(_states[0].name);
        public bool Play(string animation)
        {
            var state = this[animation];
            foreach (var s in _states) if (s != state && s.layer == state.layer) { s.enabled = false; s.time = 0f; }
            if (!state.isPlaying) { if (state.enabled) state.time = 0f; state.enabled = true; }
            state.weight = 1f;
            return true;
        }
        public void CrossFade(string animation) => Play(animation);
        /// <summary>
        /// The fade length is ignored in this stub, which switches at once through Play, where
        /// Unity fades the clips over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            var state = this[animation];
            if (targetWeight > 0f && !state.isPlaying) { if (state.enabled) state.time = 0f; state.enabled = true; }
            // The weight is set at once in this stub, where Unity moves it to the target over
            // fadeLength.
            state.weight = targetWeight;
        }
        public void Stop() { foreach (var s in States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = this[name]; s.enabled = false; s.time = 0f; }
        /// <summary>
        /// Empty in this stub; Unity applies the current animation state's pose to the object.
        /// </summary>
        public void Sample() { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>An event copied with its object: listeners on the original's components call the copy's (as inspector wiring does).</summary>
    internal interface IRemappableEvent { object Remap(Func<object, object> map); }

    [Serializable] public class UnityEvent : IRemappableEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        internal T CopyAs<T>() where T : UnityEvent, new() { var c = new T(); c._listeners.AddRange(_listeners); return c; }
        object IRemappableEvent.Remap(Func<object, object> map)
        {
            var c = (UnityEvent)Activator.CreateInstance(GetType(), true);
            foreach (var l in _listeners) c._listeners.Add(l.Target == null ? l : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), map(l.Target), l.Method));
            return c;
        }
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke() { foreach (var l in _listeners.ToArray()) l(); }
    }

    [Serializable] public class UnityEvent<T0> : IRemappableEvent
    {
        readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        object IRemappableEvent.Remap(Func<object, object> map)
        {
            var c = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
            foreach (var l in _listeners) c._listeners.Add(l.Target == null ? l : (UnityAction<T0>)Delegate.CreateDelegate(typeof(UnityAction<T0>), map(l.Target), l.Method));
            return c;
        }
        public void AddListener(UnityAction<T0> call) => _listeners.Add(call);
        public void Invoke(T0 arg0) { foreach (var l in _listeners.ToArray()) l(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Takes each pointer (the touches, else the mouse) to the interface, as Unity's does with its standalone input
    /// module, before the scripts' Update: the topmost graphic under a press gets the press (its first object upwards
    /// with a Button or an EventTrigger; the trigger's pointerDown calls run), and a release over the same object clicks its
    /// Buttons.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        readonly Dictionary<int, GameObject> pressed = new Dictionary<int, GameObject>();
        void OnEnable() { current = this; }
        internal void Process()
        {
            if (Input.touchCount > 0) foreach (Touch t in Input.touches) Pointer(t.fingerId, t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended);
            else Pointer(-1, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
        }
        void Pointer(int id, Vector2 at, bool down, bool up)
        {
            if (down)
            {
                GameObject target = pressed[id] = Handler(Raycast(at));
                if (target != null) foreach (EventTrigger t in target.GetComponents<EventTrigger>()) t.pointerDown.Invoke();
            }
            if (up && pressed.Remove(id, out GameObject press) && press != null && press == Handler(Raycast(at)))
                foreach (UI.Button b in press.GetComponents<UI.Button>()) if (b.isActiveAndEnabled) b.onClick.Invoke();
        }
        static GameObject Handler(GameObject hit)
        {
            for (Transform t = hit != null ? hit.transform : null; t != null; t = t.parent)
                if (t.GetComponent<UI.Button>() != null || t.GetComponent<EventTrigger>() != null) return t.gameObject;
            return null;
        }
        /// <summary>The last drawn (hierarchy order; later canvases over earlier ones) active graphic (each a raycast target) holding the point.</summary>
        static GameObject Raycast(Vector2 at)
        {
            GameObject top = null;
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
                if (RectTransformUtility.RectangleContainsScreenPoint((RectTransform)canvas.transform, at, canvas.worldCamera))
                    foreach (UI.Graphic g in canvas.GetComponentsInChildren<UI.Graphic>())
                        if (g.enabled && g.rectTransform != null && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, at, canvas.worldCamera)) top = g.gameObject;
            return top;
        }
    }

    /// <summary>Unity's EventTrigger as the scenes use it: the calls of its PointerDown entry (wired in the inspector).</summary>
    public class EventTrigger : MonoBehaviour
    {
        public Events.UnityEvent pointerDown = new Events.UnityEvent();
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        Material _material;
        public Color color { get; set; } = Color.white;
        public Material material { get => _material ??= new Material(); set => _material = value; }
        public RectTransform rectTransform => transform as RectTransform ?? GetComponent<RectTransform>();
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }
        ButtonClickedEvent _onClick = new ButtonClickedEvent();
        int _onClickOwner;
        public Button() { _onClickOwner = GetInstanceID(); }
        public ButtonClickedEvent onClick
        {
            get { if (_onClickOwner != GetInstanceID()) { _onClick = _onClick.CopyAs<ButtonClickedEvent>(); _onClickOwner = GetInstanceID(); } return _onClick; }
            set { _onClick = value; _onClickOwner = GetInstanceID(); }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float horizontalNormalizedPosition { get; set; }
    }

    public class LayoutElement : MonoBehaviour
    {
        public bool ignoreLayout { get; set; }
    }

    /// <summary>Lays its active children side by side from its left edge after the padding, with the spacing between them,
    /// at their own widths and its own height (the children's heights forced to expand), as the canvas updates each frame.</summary>
    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public float spacing { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
        void LateUpdate()
        {
            Rect area = ((RectTransform)transform).rect;
            float x = area.xMin + padding.left;
            foreach (Transform t in transform)
            {
                if (!(t is RectTransform child) || !child.gameObject.activeSelf) continue;
                child.sizeDelta = new Vector2(child.sizeDelta.x, area.height - padding.top - padding.bottom);
                Rect r = child.rect;
                child.localPosition = new Vector3(x - r.xMin, area.yMax - padding.top - r.yMax, child.localPosition.z);
                x += r.width + spacing;
            }
        }
    }
}
