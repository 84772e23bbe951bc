// Stand-in for NGUI's tween components (UITweener, TweenPosition, TweenScale, TweenAlpha,
// TweenColor): each plays its value from `from` to `to` over `duration` after `delay`, in real time,
// once or ping-pong, on the player loop (Update), and switches itself off when a one-shot ends.
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class UITweener : MonoBehaviour
{
    /// <summary>
    /// NGUI's Method also has EaseInOut and its Style also has Loop; this stub offers only these
    /// five methods and the two styles Once and PingPong.
    /// </summary>
    public enum Method { Linear, EaseIn, EaseOut, BounceIn, BounceOut }
    public enum Style { Once, PingPong }

    public Method method;
    public Style style;
    public float duration = 1f;
    public float delay;

    float factor, waited;
    bool forward = true;

    public void ResetToBeginning()
    {
        factor = forward ? 0f : 1f;
        waited = 0f;
        Sample();
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    public void Play(bool forward)
    {
        this.forward = forward;
        enabled = true;
    }

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T t = go.GetComponent<T>();
        if (!t) t = go.AddComponent<T>();
        t.duration = duration;
        t.factor = t.waited = 0f;
        t.forward = true;
        t.enabled = duration > 0f;
        return t;
    }

    // Called by Begin once from/to are set: a zero duration jumps to the end.
    protected void Started() { if (duration <= 0f) { factor = 1f; Sample(); } }

    void Update()
    {
        // Always unscaled time in this stub; NGUI moves a tween on scaled time when its
        // ignoreTimeScale is off, a field this stub does not have.
        float dt = Time.unscaledDeltaTime;
        if (waited < delay) { waited += dt; return; }
        factor += (forward ? dt : -dt) / Math.Max(duration, 1e-5f);
        bool done = false;
        if (style == Style.PingPong)
        {
            if (factor > 1f) { factor = 2f - factor; forward = false; }
            else if (factor < 0f) { factor = -factor; forward = true; }
        }
        else if (factor >= 1f || factor <= 0f) { factor = Math.Clamp(factor, 0f, 1f); done = true; }
        Sample();
        if (done) enabled = false;
    }

    void Sample()
    {
        float t = Math.Clamp(factor, 0f, 1f);
        switch (method)
        {
            case Method.EaseIn: t = 1f - MathF.Cos(t * MathF.PI / 2f); break;
            case Method.EaseOut: t = MathF.Sin(t * MathF.PI / 2f); break;
            case Method.BounceIn: t = 1f - Bounce(1f - t); break;
            case Method.BounceOut: t = Bounce(t); break;
        }
        OnUpdate(t);
    }

    static float Bounce(float t)
    {
        if (t < 0.3636f) return 7.5625f * t * t;
        if (t < 0.7273f) { t -= 0.5455f; return 7.5625f * t * t + 0.75f; }
        if (t < 0.9091f) { t -= 0.8182f; return 7.5625f * t * t + 0.9375f; }
        t -= 0.9545f; return 7.5625f * t * t + 0.984375f;
    }

    protected abstract void OnUpdate(float t);
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition t = Begin<TweenPosition>(go, duration);
        t.from = go.transform.localPosition; t.to = pos; t.Started();
        return t;
    }

    protected override void OnUpdate(float t) { transform.localPosition = from + (to - from) * t; }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale t = Begin<TweenScale>(go, duration);
        t.from = go.transform.localScale; t.to = scale; t.Started();
        return t;
    }

    protected override void OnUpdate(float t) { transform.localScale = from + (to - from) * t; }
}

// Fades the alpha of the Graphic on the same object.
public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha t = Begin<TweenAlpha>(go, duration);
        // NGUI's TweenAlpha fades a UIRect or UIWidget; this stub reads and writes the alpha of a
        // Unity UI Graphic instead, and an object without one keeps alpha 1 as its start.
        Graphic g = go.GetComponent<Graphic>();
        t.from = g ? g.color.a : 1f; t.to = alpha; t.Started();
        return t;
    }

    protected override void OnUpdate(float t)
    {
        Graphic g = GetComponent<Graphic>();
        if (!g) return;
        Color c = g.color; c.a = from + (to - from) * t; g.color = c;
    }
}

// Tints the Graphic on the same object.
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    protected override void OnUpdate(float t)
    {
        Graphic g = GetComponent<Graphic>();
        if (g) g.color = new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
    }
}
