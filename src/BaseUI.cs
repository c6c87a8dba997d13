using System;
using UnityEngine;

public class BaseUI : MonoBehaviour
{
    private Action showAction;
    private Action hideAction;
    private bool hiding;

    public virtual void show(object body = null, Action action = null)
    {
        gameObject.SetActive(true);
        showAction = action;
        hiding = false;
        bool wait = false;
        foreach (AnimatorControler part in GetComponentsInChildren<AnimatorControler>())
        {
            part.Show();
            wait |= part.最后一个进场动画;
        }
        foreach (FadeInAnimation fade in GetComponentsInChildren<FadeInAnimation>())
        {
            fade.OnEnter();
        }
        // Without a part that reports the end of its entry, showing is done now.
        if (!wait)
        {
            ShowAnimationEnd();
        }
    }

    // An inactive dialog finds no parts, so hiding it completes at once.
    public virtual void hide(Action action = null)
    {
        hideAction = action;
        hiding = true;
        bool wait = false;
        foreach (AnimatorControler part in GetComponentsInChildren<AnimatorControler>())
        {
            part.播放出场动画();
            wait |= part.最后一个出场动画;
        }
        foreach (FadeInAnimation fade in GetComponentsInChildren<FadeInAnimation>())
        {
            fade.OnExit();
        }
        if (!wait)
        {
            HideAnimationEnd();
        }
    }

    public virtual void ShowAnimationEnd()
    {
        run(ref showAction);
    }

    // A show since the hide began leaves the exit clip, so its late end closes nothing.
    public virtual void HideAnimationEnd()
    {
        if (!hiding)
        {
            return;
        }
        hiding = false;
        gameObject.SetActive(false);
        run(ref hideAction);
    }

    // Cleared before it runs, so the action may show or hide again.
    private static void run(ref Action action)
    {
        Action act = action;
        action = null;
        if (act != null)
        {
            act();
        }
    }
}
