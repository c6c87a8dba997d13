using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs actions after a delay in game (scaled) time.
/// </summary>
public class DelayInvoke : MonoBehaviour
{
    // Created on first use, outside the scene's objects, so no dialog or card can stop it.
    static DelayInvoke host;

    public static void delayDo(Action action, float seconds)
    {
        if (host == null)
        {
            host = new GameObject("DelayInvoke").AddComponent<DelayInvoke>();
        }
        host.StartCoroutine(start(action, seconds));
    }

    public static IEnumerator start(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action();
    }
}
