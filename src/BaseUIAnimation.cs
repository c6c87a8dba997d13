/*
 * Base for animations of one GameObject; the start, update and complete hooks do nothing unless
 * overridden.
 */
using UnityEngine;

public class BaseUIAnimation
{
    protected GameObject target;

    public BaseUIAnimation(GameObject target)
    {
        this.target = target;
    }

    public virtual void OnStart()
    {
    }

    public virtual void OnUpdate()
    {
    }

    public virtual void OnComplete()
    {
    }
}
