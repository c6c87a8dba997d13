// Stands in for iTween, the tween library: ScaleTo and ValueTo as a component that runs over time and sends its messages.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Hashtable args;
    bool scale, started;
    Vector3 from, to;
    float elapsed, duration;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void ScaleTo(GameObject target, Hashtable args) => Add(target, args, true);
    public static void ValueTo(GameObject target, Hashtable args) => Add(target, args, false);

    // A new tween replaces a running one of the same kind on the object, as iTween does.
    static void Add(GameObject target, Hashtable args, bool scale)
    {
        // iTween asks every value for its type, so a null value fails here as it does there.
        foreach (var v in args.Values) v.GetType();
        foreach (var t in target.GetComponents<iTween>())
            if (t.scale == scale) Destroy(t);
        var tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.scale = scale;
    }

    void Update()
    {
        if (!started)
        {
            started = true;
            duration = Get("time", 1);
            from = scale ? transform.localScale : new Vector3(Get("from", 0), 0);
            to = !scale ? new Vector3(Get("to", 0), 0) : args["scale"] is Vector3 v ? v : new Vector3(Get("x", from.x), Get("y", from.y), Get("z", from.z));
        }
        elapsed += Equals(args["ignoretimescale"], true) ? Time.unscaledDeltaTime : Time.deltaTime;
        float p = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
        var now = Vector3.Lerp(from, to, p);
        if (scale) transform.localScale = now;
        else Send("onupdate", now.x);
        if (p >= 1)
        {
            Destroy(this);
            Send("oncomplete", null);
        }
    }

    float Get(string key, float value) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : value;

    void Send(string key, object value)
    {
        if (args[key] is string message && message != "") ((args[key + "target"] as GameObject) ?? gameObject).SendMessage(message, value);
    }
}
