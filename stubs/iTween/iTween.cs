// Stand-in for the iTween tweening library (plain replacement of the outside code: only the members the game calls,
// written from its callers and after iTween's own behaviour: each call adds an iTween component that tweens over frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only these five ease names are recognised, and only as strings. Real iTween also accepts its
    /// other ease types and EaseType enum values, so any other value here logs the warning in
    /// Launch and keeps easeOutExpo.
    /// </summary>
    static readonly Dictionary<string, Func<float, float>> eases = new Dictionary<string, Func<float, float>>(StringComparer.OrdinalIgnoreCase)
    {
        { "linear", t => t },
        { "easeInQuad", t => t * t },
        { "easeOutQuad", t => t * (2f - t) },
        { "easeInOutQuad", t => t < 0.5f ? 2f * t * t : -0.5f * ((2f * t - 1f) * (2f * t - 3f) - 1f) },
        { "easeOutExpo", t => 1f - Mathf.Pow(2f, -10f * t) },
    };
    static GameObject cameraFade;

    string kind;
    Hashtable args;
    float time = 1f, delay, waited, runningTime, percentage;
    bool running, stopped, isLocal;
    Func<float, float> ease = eases["easeOutExpo"];
    Vector3 from, to, punchDone;

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, new Hashtable { { "position", position }, { "time", time } }); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
    public static void RotateTo(GameObject target, Vector3 rotation, float time) { RotateTo(target, new Hashtable { { "rotation", rotation }, { "time", time } }); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { Launch(target, new Hashtable { { "scale", scale }, { "time", time } }, "scale"); }
    public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, "punchrotation"); }
    public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, new Hashtable { { "amount", amount }, { "time", time } }, "punchscale"); }

    public static void Stop(GameObject target)
    {
        foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
    }

    public static GameObject CameraFadeAdd(Texture2D texture)
    {
        if (cameraFade != null && EngineHost.Objects.Contains(cameraFade)) return null;
        cameraFade = new GameObject("iTween Camera Fade");
        cameraFade.transform.position = new Vector3(0.5f, 0.5f, 999999);
        GUITexture g = cameraFade.AddComponent<GUITexture>();
        g.texture = texture;
        g.color = new Color(0.5f, 0.5f, 0.5f, 0f);
        return cameraFade;
    }

    /// <summary>
    /// This stub reads only time, delay, islocal, easetype, the target-value keys and the onupdate
    /// and oncomplete callbacks. Keys that real iTween honours, such as speed, looptype, onstart
    /// and ignoretimescale, have no effect here.
    /// </summary>
    static void Launch(GameObject target, Hashtable raw, string kind)
    {
        var a = new Hashtable();
        foreach (DictionaryEntry e in raw)
            a[e.Key.ToString().ToLowerInvariant()] = e.Value is int || e.Value is double || e.Value is long ? Convert.ToSingle(e.Value) : e.Value;
        iTween tw = target.AddComponent<iTween>();
        tw.kind = kind;
        tw.args = a;
        if (a["time"] is float ti) tw.time = ti;
        if (a["delay"] is float de) tw.delay = de;
        if (a["islocal"] is bool il) tw.isLocal = il;
        if (a.Contains("easetype"))
        {
            if (a["easetype"] is string s && eases.TryGetValue(s, out Func<float, float> f)) tw.ease = f;
            else Debug.LogWarning("iTween: Unsupported easeType supplied! Default will be used.");
        }
    }

    void Dispose() { stopped = true; running = false; Destroy(this); }

    void Update()
    {
        if (stopped) return;
        if (!running)
        {
            waited += Time.deltaTime;
            if (waited < delay) return;
            BeginTween();
        }
        if (percentage < 1f)
        {
            ApplyTween();
            CallBack("onupdate");
            runningTime += Time.deltaTime;
            percentage = time > 0 ? runningTime / time : 1f;
        }
        else
        {
            percentage = 1f;
            ApplyTween();
            Dispose();
            CallBack("oncomplete");
        }
    }

    void BeginTween()
    {
        foreach (iTween other in GetComponents<iTween>())
            if (other != this && other.running && !other.stopped && other.kind == kind) other.Dispose();
        running = true;
        Transform t = transform;
        switch (kind)
        {
            case "move":
                from = isLocal ? t.localPosition : t.position;
                to = Target("position", from);
                break;
            case "rotate":
                from = isLocal ? t.localEulerAngles : t.eulerAngles;
                Vector3 r = Target("rotation", from);
                to = new Vector3(Shortest(from.x, r.x), Shortest(from.y, r.y), Shortest(from.z, r.z));
                break;
            case "scale":
                from = t.localScale;
                to = Target("scale", from);
                break;
            default:
                from = t.localScale;
                to = Target("amount", Vector3.zero);
                punchDone = Vector3.zero;
                break;
        }
    }

    Vector3 Target(string key, Vector3 start)
    {
        object v = args[key];
        if (v is Vector3 vec) return vec;
        if (v is Transform tr) return key == "position" ? (isLocal ? tr.localPosition : tr.position) : key == "rotation" ? (isLocal ? tr.localEulerAngles : tr.eulerAngles) : tr.localScale;
        if (args["x"] is float x) start.x = x;
        if (args["y"] is float y) start.y = y;
        if (args["z"] is float z) start.z = z;
        return start;
    }

    static float Shortest(float start, float end)
    {
        if (end - start < -180f) return end + 360f;
        if (end - start > 180f) return end - 360f;
        return end;
    }

    static float Punch(float amplitude, float value)
    {
        if (value <= 0f || value >= 1f) return 0f;
        return amplitude * Mathf.Pow(2f, -10f * value) * Mathf.Sin(value * 2f * Mathf.PI / 0.3f);
    }

    void ApplyTween()
    {
        Transform t = transform;
        if (kind == "punchrotation" || kind == "punchscale")
        {
            var offset = new Vector3(Punch(to.x, percentage), Punch(to.y, percentage), Punch(to.z, percentage));
            if (kind == "punchscale") t.localScale = from + offset;
            else { t.Rotate(offset - punchDone, Space.Self); punchDone = offset; }
            return;
        }
        float p = ease(percentage);
        Vector3 v = percentage >= 1f ? to : from + (to - from) * p;
        if (kind == "move") { if (isLocal) t.localPosition = v; else t.position = v; }
        else if (kind == "rotate") { if (isLocal) t.localEulerAngles = v; else t.eulerAngles = v; }
        else t.localScale = v;
    }

    void CallBack(string which)
    {
        if (!(args[which] is string method)) return;
        GameObject target = args[which + "target"] as GameObject ?? gameObject;
        target.SendMessage(method, args[which + "params"], SendMessageOptions.DontRequireReceiver);
    }
}
