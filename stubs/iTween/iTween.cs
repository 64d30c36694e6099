// Stand-in for iTween (the tweening library): MoveTo (to a position or along a path), ScaleTo and
// ValueTo, each run as an iTween component on the target that steps the tween every frame with
// Time.deltaTime (a one-off tween as a coroutine, so the frame loop waits for it; a looping one from
// Update). Keys read from the Hashtable: time, delay, easetype, looptype, position, path,
// islocal, scale, x, y, z, from, to, onupdate (Action<float> or Action<object>, given the value),
// oncomplete (Action or Action<object>, given oncompleteparams). oncomplete runs at the end of the
// tween, and at the end of every cycle of a looping one. Defaults: time 1, easeOutQuad, no loop.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        linear
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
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
    private LoopType _loopType;
    private bool _started;
    private bool _backwards;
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

    /// <summary>Stops every tween running on the target where it is.</summary>
    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            Destroy(tween);
        }
    }

    private static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        var tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = args;
        tween._time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween._delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween._easeType = args.ContainsKey("easetype") ? Read<EaseType>(args["easetype"]) : EaseType.easeOutQuad;
        tween._loopType = args.ContainsKey("looptype") ? Read<LoopType>(args["looptype"]) : LoopType.none;
        tween._isLocal = args.ContainsKey("islocal") && (bool) args["islocal"];
        if (tween._loopType == LoopType.none)
        {
            tween.StartCoroutine(tween.RunOnce());
        }
    }

    private static T Read<T>(object value) where T : struct
    {
        var name = value as string;
        return name != null ? (T) Enum.Parse(typeof(T), name, true) : (T) value;
    }

    /// <summary>A looping tween steps from Update, never ending by itself.</summary>
    private void Update()
    {
        if (_loopType != LoopType.none)
        {
            Step();
        }
    }

    /// <summary>A one-off tween runs as a coroutine, so the frame loop counts it as pending until it ends.</summary>
    private IEnumerator RunOnce()
    {
        do
        {
            yield return null;
        }
        while (!Step());

        Destroy(this);
    }

    /// <summary>Moves the tween on by one frame; true when a one-off tween has ended.</summary>
    private bool Step()
    {
        if (_delay > 0f)
        {
            _delay -= Time.deltaTime;
            return false;
        }

        if (!_started)
        {
            _started = true;
            TakeStartValues();
        }

        _elapsed += Time.deltaTime;
        var t = _elapsed + 0.0001f >= _time ? 1f : _elapsed / _time;
        Apply(Ease(_backwards ? 1f - t : t));
        if (t < 1f)
        {
            return false;
        }

        Complete();
        _elapsed = 0f;
        _backwards = _loopType == LoopType.pingPong && !_backwards;
        return _loopType == LoopType.none;
    }

    private void TakeStartValues()
    {
        switch (_kind)
        {
            case Kind.Move:
                var start = _isLocal ? transform.localPosition : transform.position;
                var path = _args["path"] as Vector3[];
                _points = path != null ? Prepend(start, path) : new[] {start, (Vector3) _args["position"]};
                break;
            case Kind.Scale:
                var scale = transform.localScale;
                var end = _args.ContainsKey("scale") ? (Vector3) _args["scale"] : scale;
                if (_args.ContainsKey("x")) end.x = Convert.ToSingle(_args["x"]);
                if (_args.ContainsKey("y")) end.y = Convert.ToSingle(_args["y"]);
                if (_args.ContainsKey("z")) end.z = Convert.ToSingle(_args["z"]);
                _points = new[] {scale, end};
                break;
            case Kind.Value:
                _from = Convert.ToSingle(_args["from"]);
                _to = Convert.ToSingle(_args["to"]);
                break;
        }
    }

    private static Vector3[] Prepend(Vector3 first, Vector3[] rest)
    {
        var points = new Vector3[rest.Length + 1];
        points[0] = first;
        rest.CopyTo(points, 1);
        return points;
    }

    /// <summary>Places the target, or reports the value, at fraction p of the way.</summary>
    private void Apply(float p)
    {
        if (_kind == Kind.Value)
        {
            var value = _from + (_to - _from) * p;
            var onUpdate = _args["onupdate"];
            if (onUpdate is Action<float>)
            {
                ((Action<float>) onUpdate)(value);
            }
            else if (onUpdate is Action<object>)
            {
                ((Action<object>) onUpdate)(value);
            }

            return;
        }

        // Straight segments between the points, each an equal share of the way.
        var segments = _points.Length - 1;
        var position = Math.Max(0f, Math.Min(1f, p)) * segments;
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

    private void Complete()
    {
        var onComplete = _args["oncomplete"];
        if (onComplete is Action)
        {
            ((Action) onComplete)();
        }
        else if (onComplete is Action<object>)
        {
            ((Action<object>) onComplete)(_args["oncompleteparams"]);
        }
    }

    private float Ease(float t)
    {
        switch (_easeType)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case EaseType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutCubic:
                return 1f - (1f - t) * (1f - t) * (1f - t);
            case EaseType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
            default:
                return t;
        }
    }
}
