// Stand-in for the iTween tweening library: a component that moves, scales, rotates, shakes or
// fades its GameObject over game time, then sends its oncomplete message by name to its target.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInCubic, easeOutCubic, easeOutQuart, easeInExpo, easeOutExpo, easeOutElastic, easeOutBounce }
    public enum LoopType { none, pingPong }

    enum Kind { Move, MoveBy, Scale, Rotate, Shake, Fade }

    Kind kind;
    Vector3 from, to;
    Quaternion start;
    float duration, elapsed;
    EaseType ease = EaseType.easeOutExpo;
    LoopType loop;
    string oncomplete;
    GameObject oncompleteTarget;
    object oncompleteParams;

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, new Hashtable { { "position", position }, { "time", time } }); }
    /// <summary>
    /// Only the position key is read, unlike iTween, which also takes separate x, y, z values.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args, target.transform.position, (Vector3)args["position"]); }
    public static void MoveBy(GameObject target, Hashtable args)
    {
        Vector3 p = target.transform.position;
        Launch(target, Kind.MoveBy, args, p, p + target.transform.rotation * (Vector3)args["amount"]);
    }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args, target.transform.localScale, (Vector3)args["scale"]); }
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Vector3 s = target.transform.localScale, start = s;
        if (args.ContainsKey("scale")) start = (Vector3)args["scale"];
        if (args.ContainsKey("y")) start.y = Convert.ToSingle(args["y"]);
        target.transform.localScale = start;
        Launch(target, Kind.Scale, args, start, s);
    }
    public static void RotateAdd(GameObject target, Vector3 amount, float time) { Launch(target, Kind.Rotate, new Hashtable { { "time", time } }, Vector3.zero, amount); }
    public static void ShakeRotation(GameObject target, Vector3 amount, float time) { ShakeRotation(target, new Hashtable { { "amount", amount }, { "time", time } }); }
    public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, Kind.Shake, args, Vector3.zero, (Vector3)args["amount"]); }
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Kind.Fade, args, Vector3.one * Alpha(target), Vector3.one * Convert.ToSingle(args["alpha"])); }
    public static void FadeFrom(GameObject target, Hashtable args)
    {
        float a = Alpha(target), start = Convert.ToSingle(args["alpha"]);
        SetAlpha(target, start);
        Launch(target, Kind.Fade, args, Vector3.one * start, Vector3.one * a);
    }

    static void Launch(GameObject target, Kind kind, Hashtable args, Vector3 from, Vector3 to)
    {
        // A new tween replaces any running tween of the same kind on the object.
        foreach (iTween old in target.GetComponents<iTween>())
            if (Same(old.kind, kind))
            {
                if (kind == Kind.Shake) target.transform.localRotation = old.start;
                old.enabled = false;
                Destroy(old);
            }
        iTween t = target.AddComponent<iTween>();
        t.kind = kind; t.from = from; t.to = to; t.start = target.transform.localRotation;
        // Only time, easetype, looptype and the oncomplete keys, plus each method's own value
        // keys, are read; others, such as delay, which iTween honours, are ignored and the tween
        // starts at once.
        t.duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        if (args.ContainsKey("easetype")) t.ease = (EaseType)args["easetype"];
        if (args.ContainsKey("looptype")) t.loop = (LoopType)args["looptype"];
        t.oncomplete = args["oncomplete"] as string;
        t.oncompleteTarget = args["oncompletetarget"] as GameObject;
        t.oncompleteParams = args["oncompleteparams"];
    }

    static bool Same(Kind a, Kind b) { return a == b || (a == Kind.Move && b == Kind.MoveBy) || (a == Kind.MoveBy && b == Kind.Move); }

    void Update()
    {
        elapsed += Time.deltaTime;
        float p = duration > 0f ? elapsed / duration : 1f;
        bool done = false;
        if (loop == LoopType.pingPong) { p %= 2f; if (p > 1f) p = 2f - p; }
        else if (p >= 1f) { p = 1f; done = true; }
        Apply(p);
        if (!done) return;
        Destroy(this);
        if (!string.IsNullOrEmpty(oncomplete))
            (oncompleteTarget ? oncompleteTarget : gameObject).SendMessage(oncomplete, oncompleteParams, SendMessageOptions.DontRequireReceiver);
    }

    void Apply(float p)
    {
        Transform tr = transform;
        Vector3 v = from + (to - from) * Ease(p);
        switch (kind)
        {
            case Kind.Move: case Kind.MoveBy: tr.position = v; break;
            case Kind.Scale: tr.localScale = v; break;
            case Kind.Rotate: tr.localRotation = start * Quaternion.Euler(v); break;
            case Kind.Fade: SetAlpha(gameObject, v.x); break;
            case Kind.Shake:
                // Random angles within the amount (degrees), shrinking to nothing; the end restores the start.
                v = new Vector3(UnityEngine.Random.Range(-to.x, to.x), UnityEngine.Random.Range(-to.y, to.y), UnityEngine.Random.Range(-to.z, to.z)) * (1f - p);
                tr.localRotation = start * Quaternion.Euler(v);
                break;
        }
    }

    float Ease(float t)
    {
        switch (ease)
        {
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return 1f - MathF.Pow(1f - t, 3f);
            case EaseType.easeOutQuart: return 1f - MathF.Pow(1f - t, 4f);
            case EaseType.easeInExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
            case EaseType.easeOutElastic: return t <= 0f || t >= 1f ? t : MathF.Pow(2f, -10f * t) * MathF.Sin((t * 10f - 0.75f) * 2f * MathF.PI / 3f) + 1f;
            default: return Bounce(t);
        }
    }

    static float Bounce(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d; return n * t * t + 0.984375f;
    }

    // The fade works on the UI graphics of the object and its children.
    static float Alpha(GameObject go)
    {
        Graphic g = go.GetComponentInChildren<Graphic>();
        return g ? g.color.a : 1f;
    }

    static void SetAlpha(GameObject go, float a)
    {
        // Only UI Graphic colours change; iTween's fade works on the materials of renderers, which
        // this stub leaves as they are.
        foreach (Graphic g in go.GetComponentsInChildren<Graphic>())
        {
            Color c = g.color; c.a = a; g.color = c;
        }
    }
}
