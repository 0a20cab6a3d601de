// Stand-in for LeanTween (Dented Pixel): tweens run on a hidden "~LeanTween" GameObject, created on first use, whose
// Update advances them each engine frame with the ease applied; onStart fires on a tween's first update, onComplete after its
// last leg. A tween on a destroyed GameObject is dropped silently.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static LeanTween _instance;
    private static int _lastId;

    /// <summary>
    /// The GameObject argument is ignored here and only the id picks the tween, unlike LeanTween,
    /// which also checks that the tween still belongs to that GameObject.
    /// </summary>
    public static LTDescr moveX(GameObject gameObject, float to, float time)
    {
        var transform = gameObject.transform;
        return Add(gameObject, time, to, () => Axis(transform.position.x), v => transform.position = new Vector3(v.x, transform.position.y, transform.position.z));
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        var transform = gameObject.transform;
        return Add(gameObject, time, to, () => Axis(transform.position.y), v => transform.position = new Vector3(transform.position.x, v.x, transform.position.z));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        var transform = gameObject.transform;
        return Add(gameObject, time, to, () => Axis(transform.localPosition.x), v => transform.localPosition = new Vector3(v.x, transform.localPosition.y, transform.localPosition.z));
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        var transform = gameObject.transform;
        return Add(gameObject, time, to, () => Axis(transform.localPosition.y), v => transform.localPosition = new Vector3(transform.localPosition.x, v.x, transform.localPosition.z));
    }

    /// <summary>Turns the z euler angle the short way round to the target.</summary>
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        var transform = gameObject.transform;
        var tween = Add(gameObject, time, to, () => Axis(transform.eulerAngles.z), v => transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, v.x));
        tween.ClosestRotation = true;
        return tween;
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        var transform = gameObject.transform;
        var tween = Add(gameObject, time, 0f, () => transform.localScale, v => transform.localScale = v);
        tween.To = to;
        return tween;
    }

    /// <summary>Tweens a bare number, reported through setOnUpdate; the GameObject only tags the tween.</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, time, to, null, null).setFrom(from);
    }

    public static LTDescr value(float from, float to, float time)
    {
        return Add(null, time, to, null, null).setFrom(from);
    }

    public static bool isTweening(GameObject gameObject)
    {
        return _tweens.Any(tween => tween.HasTarget && tween.Target == gameObject);
    }

    /// <summary>Stops the tween with this id without calling its onComplete.</summary>
    public static void cancel(GameObject gameObject, int uniqueId)
    {
        _tweens.RemoveAll(tween => tween.id == uniqueId);
    }

    private static Vector3 Axis(float value) => new Vector3(value, 0f, 0f);

    private static LTDescr Add(GameObject gameObject, float time, float to, System.Func<Vector3> read, System.Action<Vector3> write)
    {
        if (_instance == null)
        {
            // The first use, or the engine destroyed the runner (and with it every tween's scene).
            _tweens.Clear();
            var runner = new GameObject("~LeanTween");
            DontDestroyOnLoad(runner);
            _instance = runner.AddComponent<LeanTween>();
        }
        var tween = new LTDescr
        {
            id = ++_lastId, Target = gameObject, HasTarget = gameObject != null, Time = time,
            To = new Vector3(to, to, to), Read = read, Write = write
        };
        _tweens.Add(tween);
        return tween;
    }

    private void Update()
    {
        foreach (var tween in _tweens.ToList())
        {
            if (!_tweens.Contains(tween))
                continue;
            if (tween.HasTarget && tween.Target == null)
            {
                _tweens.Remove(tween);
                continue;
            }

            if (!tween.Started)
            {
                tween.Started = true;
                if (!tween.FromSet)
                    tween.From = tween.Read();
                if (tween.ClosestRotation)
                    tween.To.x = tween.From.x + Mathf.DeltaAngle(tween.From.x, tween.To.x);
                tween.OnStart?.Invoke();
            }

            tween.Passed += (tween.UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * tween.Direction;
            var legDone = tween.Time <= 0f || (tween.Direction > 0 ? tween.Passed >= tween.Time : tween.Passed <= 0f);
            var ratio = tween.Time <= 0f ? 1f : Mathf.Clamp01(tween.Passed / tween.Time);
            var value = tween.From + (tween.To - tween.From) * tween.Ease(ratio);
            tween.Write?.Invoke(value);
            tween.OnUpdate?.Invoke(value.x);
            if (!legDone)
                continue;

            if (tween.LoopType == LeanTweenType.once || tween.LoopCount == 1)
            {
                _tweens.Remove(tween);
                tween.OnComplete?.Invoke();
                continue;
            }
            if (tween.LoopCount > 0)
                tween.LoopCount--;
            tween.Passed = Mathf.Clamp(tween.Passed, 0f, tween.Time);
            if (tween.LoopType == LeanTweenType.pingPong)
                tween.Direction = -tween.Direction;
            else
                tween.Passed = 0f;
        }
    }
}
