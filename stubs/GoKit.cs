// Stands in for GoKit, the tween library: Go.to with a scale shake that settles back to the start.
using System.Collections.Generic;
using UnityEngine;

public enum GoShakeType { Scale }

public class GoTweenConfig
{
    internal Vector3 amount;
    internal int frameMod = 1;

    public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType, int frameMod = 1, bool useLocalProperties = false)
    {
        amount = shakeMagnitude;
        this.frameMod = frameMod;
        return this;
    }
}

public class GoTween
{
    internal Transform target;
    internal GoTweenConfig config;
    internal Vector3 start;
    internal float duration, elapsed;
    internal int frames;
}

// Runs every tween from one hidden object, as GoKit does.
public class Go : MonoBehaviour
{
    static Go host;
    // Its own generator, so shaking leaves the game's random sequence alone.
    static readonly System.Random random = new System.Random(1);
    readonly List<GoTween> tweens = new List<GoTween>();

    public static GoTween to(Transform target, float duration, GoTweenConfig config)
    {
        if (host == null) host = new GameObject("Go").AddComponent<Go>();
        var t = new GoTween { target = target, config = config, start = target.localScale, duration = duration };
        host.tweens.Add(t);
        return t;
    }

    void Update()
    {
        foreach (var t in tweens.ToArray())
        {
            if (t.target == null)
            {
                tweens.Remove(t);
                continue;
            }
            t.elapsed += Time.deltaTime;
            if (t.elapsed >= t.duration)
            {
                t.target.localScale = t.start;
                tweens.Remove(t);
            }
            else if (++t.frames % t.config.frameMod == 0)
            {
                float left = 1 - t.elapsed / t.duration;
                var a = t.config.amount;
                t.target.localScale = t.start + new Vector3(Shake(a.x), Shake(a.y), Shake(a.z)) * left;
            }
        }
    }

    static float Shake(float amount) => (float)(random.NextDouble() * 2 - 1) * amount;
}
