// Stand-in for LeanTween (Dented Pixel): one tween and its fluent settings. LeanTween's Update advances it.
using System;
using UnityEngine;

public class LTDescr
{
    internal GameObject Target;
    internal bool HasTarget;
    internal float Time;
    internal Func<Vector3> Read;
    internal Action<Vector3> Write;
    internal Vector3 From;
    internal Vector3 To;
    internal bool FromSet;
    internal bool ClosestRotation;
    internal bool Started;
    internal float Passed;
    internal float Direction = 1f;
    internal bool UseUnscaledTime;
    internal int LoopCount;
    internal LeanTweenType LoopType = LeanTweenType.once;
    internal LeanTweenType EaseType = LeanTweenType.linear;
    internal Action OnStart;
    internal Action<float> OnUpdate;
    internal Action OnComplete;

    public int id { get; internal set; }

    public LTDescr setEase(LeanTweenType easeType)
    {
        EaseType = easeType;
        return this;
    }

    public LTDescr setEaseInOutCirc() => setEase(LeanTweenType.easeInOutCirc);

    public LTDescr setEaseOutBack() => setEase(LeanTweenType.easeOutBack);

    public LTDescr setEaseOutExpo() => setEase(LeanTweenType.easeOutExpo);

    /// <summary>Starts from this value instead of the current one.</summary>
    public LTDescr setFrom(float from)
    {
        From = new Vector3(from, from, from);
        FromSet = true;
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        UseUnscaledTime = useUnScaledTime;
        return this;
    }

    /// <summary>Plays this many legs in all (-1: forever); without ping-pong each leg restarts from the start.</summary>
    public LTDescr setRepeat(int repeat)
    {
        LoopCount = repeat;
        if (LoopType == LeanTweenType.once)
            LoopType = LeanTweenType.clamp;
        return this;
    }

    /// <summary>Legs go back and forth; forever unless setRepeat gave a count.</summary>
    public LTDescr setLoopPingPong()
    {
        LoopType = LeanTweenType.pingPong;
        if (LoopCount == 0)
            LoopCount = -1;
        return this;
    }

    /// <summary>Called on the tween's first update, once its start value is taken.</summary>
    public LTDescr setOnStart(Action onStart)
    {
        OnStart = onStart;
        return this;
    }

    /// <summary>Called every update with the tweened value.</summary>
    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        OnUpdate = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        OnComplete = onComplete;
        return this;
    }

    /// <summary>The eased fraction (0 to 1, may overshoot) at linear progress t.</summary>
    internal float Ease(float t)
    {
        const float s = 1.70158f;
        switch (EaseType)
        {
            case LeanTweenType.easeInBack:
                return t * t * ((s + 1f) * t - s);
            case LeanTweenType.easeOutBack:
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
            case LeanTweenType.easeOutExpo:
                return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeInOutCirc:
                t *= 2f;
                if (t < 1f)
                    return -0.5f * (Mathf.Sqrt(1f - t * t) - 1f);
                t -= 2f;
                return 0.5f * (Mathf.Sqrt(1f - t * t) + 1f);
            default:
                return t;
        }
    }
}
