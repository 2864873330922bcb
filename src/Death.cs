using System;
using UnityEngine;

/// <summary>
/// How an object plays out its death (sinking, exploding). Health calls DoDeath with what to do
/// once the animation is over; the subclass calls Complete when it is.
/// </summary>
public abstract class Death : MonoBehaviour
{
    private Action onComplete;

    public void DoDeath(Action onComplete)
    {
        this.onComplete = onComplete;
        DoDeath();
    }

    protected abstract void DoDeath();

    /// <summary>
    /// Runs the stored callback once.
    /// </summary>
    protected void Complete()
    {
        Action callback = onComplete;
        onComplete = null;
        if (callback != null)
        {
            callback();
        }
    }
}
