// Stand-in for iTween (the tweening library): MoveTo (along a path), ScaleTo and ValueTo, each run
// as an iTween component on the target whose coroutine steps the tween every frame with
// Time.deltaTime, so the frame loop waits for it. Keys read from the Hashtable: time, delay,
// easetype, path, islocal, scale, from, to, onupdate (Action<float>, given the value), oncomplete
// (Action, run at the end of the tween).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeOutCubic,
        linear
    }

    public enum LoopType
    {
        none
    }

    private enum Kind
    {
        Move,
        Scale,
        Value
    }

    private Kind _kind;
    private Hashtable _args;
    private float _time;
    private float _delay;
    private EaseType _easeType;
    private float _elapsed;
    private bool _isLocal;
    private Vector3[] _points;
    private float _from;
    private float _to;

    public static Hashtable Hash(params object[] args)
    {
        var hashtable = new Hashtable();
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            hashtable[args[i]] = args[i + 1];
        }

        return hashtable;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Value);
    }

    private static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        var tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = args;
        tween._time = Convert.ToSingle(args["time"]);
        tween._delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween._easeType = (EaseType) args["easetype"];
        tween._isLocal = args.ContainsKey("islocal") && (bool) args["islocal"];
        tween.StartCoroutine(tween.Run());
    }

    private IEnumerator Run()
    {
        yield return null;
        while (_delay > 0f)
        {
            _delay -= Time.deltaTime;
            yield return null;
        }

        TakeStartValues();
        while (true)
        {
            _elapsed += Time.deltaTime;
            var t = _elapsed + 0.0001f >= _time ? 1f : _elapsed / _time;
            Apply(_easeType == EaseType.easeOutCubic ? 1f - (1f - t) * (1f - t) * (1f - t) : t);
            if (t >= 1f)
            {
                break;
            }

            yield return null;
        }

        var onComplete = _args["oncomplete"] as Action;
        if (onComplete != null)
        {
            onComplete();
        }

        Destroy(this);
    }

    private void TakeStartValues()
    {
        switch (_kind)
        {
            case Kind.Move:
                var path = (Vector3[]) _args["path"];
                _points = new Vector3[path.Length + 1];
                _points[0] = _isLocal ? transform.localPosition : transform.position;
                path.CopyTo(_points, 1);
                break;
            case Kind.Scale:
                _points = new[] {transform.localScale, (Vector3) _args["scale"]};
                break;
            case Kind.Value:
                _from = Convert.ToSingle(_args["from"]);
                _to = Convert.ToSingle(_args["to"]);
                break;
        }
    }

    /// <summary>Places the target, or reports the value, at fraction p of the way.</summary>
    private void Apply(float p)
    {
        if (_kind == Kind.Value)
        {
            ((Action<float>) _args["onupdate"])(_from + (_to - _from) * p);
            return;
        }

        // Straight segments between the points, each an equal share of the way.
        var segments = _points.Length - 1;
        var position = p * segments;
        var index = Math.Min(segments - 1, (int) position);
        var point = Vector3.Lerp(_points[index], _points[index + 1], position - index);
        if (_kind == Kind.Scale)
        {
            transform.localScale = point;
        }
        else if (_isLocal)
        {
            transform.localPosition = point;
        }
        else
        {
            transform.position = point;
        }
    }
}
