// Stand-in for iTween (the tweening library): MoveTo, run as a component on the target that moves it each frame.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Hashtable _args;
    private Vector3 _from;
    private Vector3 _to;
    private float _time;
    private float _elapsed;
    private string _ease;
    private bool _isLocal;
    private bool _running;

    /// <summary>
    /// Moves target to args["position"] over args["time"] seconds (default 1) with args["easetype"]
    /// (default easeOutExpo). The position is world space unless args["islocal"] is true. A move
    /// already running on the target is replaced, unless the new one has identical arguments, in
    /// which case the running one carries on.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running._running && SameArgs(running._args, args))
            {
                return;
            }
            running._running = false;
            Destroy(running);
        }
        iTween tween = target.AddComponent<iTween>();
        tween._args = new Hashtable(args);
        tween._to = (Vector3)args["position"];
        tween._time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween._ease = args.ContainsKey("easetype") ? args["easetype"].ToString() : "easeOutExpo";
        tween._isLocal = args.ContainsKey("islocal") && Convert.ToBoolean(args["islocal"]);
        tween._running = true;
    }

    private static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count)
        {
            return false;
        }
        foreach (DictionaryEntry entry in b)
        {
            if (!a.ContainsKey(entry.Key) || !Equals(a[entry.Key], entry.Value))
            {
                return false;
            }
        }
        return true;
    }

    private void Start()
    {
        _from = _isLocal ? transform.localPosition : transform.position;
    }

    private void Update()
    {
        if (!_running)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        float t = _time <= 0f ? 1f : Math.Min(_elapsed / _time, 1f);
        Vector3 position = t >= 1f ? _to : _from + (_to - _from) * Ease(_ease, t);
        if (_isLocal)
        {
            transform.localPosition = position;
        }
        else
        {
            transform.position = position;
        }
        if (t >= 1f)
        {
            _running = false;
            Destroy(this);
        }
    }

    private static float Ease(string ease, float t)
    {
        switch (ease)
        {
            case "linear":
                return t;
            case "easeInQuad":
                return t * t;
            case "easeOutQuad":
                return -t * (t - 2f);
            case "easeInOutQuad":
                return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            default:
                return 1f - (float)Math.Pow(2, -10 * t);
        }
    }
}
