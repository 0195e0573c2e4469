// Stand-in for LeanTween: tweens that change their target each frame with the named easing, ticked by a hidden DontDestroyOnLoad runner.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInSine, easeOutSine, easeInOutSine, easeInBack, easeOutBack, easeInOutBack,
    easeInElastic, easeOutElastic, easeInOutElastic, easeOutBounce
}

public class LTDescr
{
    private static int _nextUniqueId;

    public readonly int uniqueId = ++_nextUniqueId;
    public GameObject trackedObj;
    public float time;
    public float delay;
    public float passed;
    public LeanTweenType tweenType = LeanTweenType.linear;
    public int loopCount;
    internal bool started;
    internal bool backwards;
    internal Action init;
    internal Action<float> apply;
    internal Func<float, float> updateValue;
    internal Action onStart;
    internal Action onComplete;
    internal Action<float> onUpdate;

    public LTDescr setEase(LeanTweenType easeType) { tweenType = easeType; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }

    // Each loop goes to the end and back.
    public LTDescr setLoopPingPong(int loops) { loopCount = loops; return this; }

    // Returns true when the tween has ended.
    internal bool Tick(float dt)
    {
        if (trackedObj == null) return true;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f) return false;
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            if (init != null) init();
            if (onStart != null) onStart();
        }
        passed += dt;
        float ratio = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        float eased = LeanTween.Ease(tweenType, backwards ? 1f - ratio : ratio);
        if (apply != null) apply(eased);
        if (onUpdate != null) onUpdate(updateValue != null ? updateValue(eased) : eased);
        if (ratio < 1f) return false;
        // A negative count never loops here: the tween stops after one forward pass. LeanTween's
        // setLoopPingPong takes -1 as endless ping-pong.
        if (loopCount > 0)
        {
            passed = 0f;
            if (backwards) loopCount--;
            backwards = !backwards;
            if (loopCount > 0) return false;
        }
        if (onComplete != null) onComplete();
        return true;
    }
}

public class LTSpline
{
    public Vector3[] pts;

    // The first and last points steer the curve; it runs from pts[1] to pts[n-2] (Catmull-Rom).
    public LTSpline(params Vector3[] pts)
    {
        this.pts = pts;
    }

    public Vector3 point(float ratio)
    {
        if (pts.Length < 4) return pts.Length == 0 ? Vector3.zero : Vector3.Lerp(pts[0], pts[pts.Length - 1], ratio);
        int sections = pts.Length - 3;
        // Each section gets an equal share of ratio, whatever its length. With 6 points there are
        // 3 sections, and a ratio of 0.5 gives i = 1 and u = 0.5, the middle of the second
        // section, so speed changes from section to section. LeanTween's LTSpline by default
        // spaces ratio by distance for constant speed.
        int i = Mathf.Min(Mathf.FloorToInt(Mathf.Clamp01(ratio) * sections), sections - 1);
        float u = Mathf.Clamp01(ratio) * sections - i;
        Vector3 a = pts[i], b = pts[i + 1], c = pts[i + 2], d = pts[i + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }
}

public class LeanTweenRunner : MonoBehaviour
{
    internal readonly List<LTDescr> tweens = new List<LTDescr>();

    private void Update()
    {
        foreach (LTDescr tween in tweens.ToArray())
        {
            if (tweens.Contains(tween) && tween.Tick(Time.deltaTime)) tweens.Remove(tween);
        }
    }
}

public static class LeanTween
{
    private static LeanTweenRunner _runner;

    private static List<LTDescr> Tweens
    {
        get
        {
            if (_runner == null)
            {
                GameObject go = new GameObject("~LeanTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<LeanTweenRunner>();
            }
            return _runner.tweens;
        }
    }

    private static LTDescr Add(GameObject gameObject, float time, Action init, Action<float> apply)
    {
        LTDescr tween = new LTDescr { trackedObj = gameObject, time = time, init = init, apply = apply };
        Tweens.Add(tween);
        return tween;
    }

    private static LTDescr TweenVector(GameObject gameObject, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        Vector3 from = Vector3.zero;
        return Add(gameObject, time, () => from = get(), t => set(Vector3.LerpUnclamped(from, to, t)));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return TweenVector(gameObject, time, () => tr.localScale, v => tr.localScale = v, to);
    }

    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
    {
        return scale(rectTransform.gameObject, to, time);
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return TweenVector(gameObject, time, () => tr.position, v => tr.position = v, to);
    }

    public static LTDescr move(RectTransform rectTransform, Vector3 to, float time)
    {
        return TweenVector(rectTransform.gameObject, time, () => rectTransform.anchoredPosition3D, v => rectTransform.anchoredPosition3D = v, to);
    }

    public static LTDescr move(GameObject gameObject, LTSpline to, float time)
    {
        Transform tr = gameObject.transform;
        return Add(gameObject, time, null, t => tr.position = to.point(t));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        return TweenVector(gameObject, time, () => tr.localPosition, v => tr.localPosition = v, to);
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        float from = 0f;
        return Add(gameObject, time, () => from = tr.localPosition.x, t => { Vector3 p = tr.localPosition; p.x = Mathf.LerpUnclamped(from, to, t); tr.localPosition = p; });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        float from = 0f;
        return Add(gameObject, time, () => from = tr.localPosition.y, t => { Vector3 p = tr.localPosition; p.y = Mathf.LerpUnclamped(from, to, t); tr.localPosition = p; });
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        // Euler angles are lerped one component at a time, so going from 350 to 10 degrees turns
        // 340 degrees the long way round. LeanTween's rotateLocal moves each angle to its closest
        // equivalent first.
        return TweenVector(gameObject, time, () => tr.localEulerAngles, v => tr.localEulerAngles = v, to);
    }

    // Turns by `add` degrees about a world-space axis through the object's own pivot.
    public static LTDescr rotateAround(RectTransform rectTransform, Vector3 axis, float add, float time)
    {
        Transform tr = rectTransform;
        Quaternion from = Quaternion.identity;
        return Add(rectTransform.gameObject, time, () => from = tr.rotation, t => tr.rotation = Quaternion.AngleAxis(add * t, axis) * from);
    }

    // Turns by `add` degrees about an axis given in the object's local space.
    public static LTDescr rotateAroundLocal(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform tr = gameObject.transform;
        Quaternion from = Quaternion.identity;
        return Add(gameObject, time, () => from = tr.localRotation, t => tr.localRotation = from * Quaternion.AngleAxis(add * t, axis));
    }

    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        Graphic graphic = rectTransform.GetComponent<Graphic>();
        float from = 0f;
        return Add(rectTransform.gameObject, time, () => from = graphic != null ? graphic.color.a : 0f, t =>
        {
            if (graphic == null) return;
            Color c = graphic.color;
            c.a = Mathf.LerpUnclamped(from, to, t);
            graphic.color = c;
        });
    }

    public static LTDescr textColor(RectTransform rectTransform, Color to, float time)
    {
        Text text = rectTransform.GetComponent<Text>();
        Color from = Color.white;
        return Add(rectTransform.gameObject, time, () => from = text != null ? text.color : to, t =>
        {
            if (text != null) text.color = Color.Lerp(from, to, t);
        });
    }

    // setOnUpdate receives the tweened value.
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = Add(gameObject, time, null, null);
        tween.updateValue = t => Mathf.LerpUnclamped(from, to, t);
        return tween;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    public static void cancel(int uniqueId)
    {
        Tweens.RemoveAll(t => t.uniqueId == uniqueId);
    }

    public static void cancel(GameObject gameObject)
    {
        Tweens.RemoveAll(t => t.trackedObj == gameObject);
    }

    public static bool isTweening(GameObject gameObject)
    {
        return Tweens.Exists(t => t.trackedObj == gameObject);
    }

    public static float Ease(LeanTweenType type, float t)
    {
        const float back = 1.70158f;
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            case LeanTweenType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
            case LeanTweenType.easeInOutSine: return (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
            case LeanTweenType.easeInBack: return t * t * ((back + 1f) * t - back);
            case LeanTweenType.easeOutBack: return 1f - Ease(LeanTweenType.easeInBack, 1f - t);
            case LeanTweenType.easeInOutBack: return t < 0.5f ? Ease(LeanTweenType.easeInBack, 2f * t) / 2f : 0.5f + Ease(LeanTweenType.easeOutBack, 2f * t - 1f) / 2f;
            case LeanTweenType.easeInElastic: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((10f * t - 10.75f) * (2f * Mathf.PI / 3f));
            case LeanTweenType.easeOutElastic: return 1f - Ease(LeanTweenType.easeInElastic, 1f - t);
            case LeanTweenType.easeInOutElastic: return t < 0.5f ? Ease(LeanTweenType.easeInElastic, 2f * t) / 2f : 0.5f + Ease(LeanTweenType.easeOutElastic, 2f * t - 1f) / 2f;
            case LeanTweenType.easeOutBounce:
                if (t < 1f / 2.75f) return 7.5625f * t * t;
                if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            default: return t;
        }
    }
}
