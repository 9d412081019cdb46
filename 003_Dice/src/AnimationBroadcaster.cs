/*
 * Calls the OnComplete callback when an animation reports completion, and does nothing if no
 * callback is set.
 */
using System;
using UnityEngine;

public class AnimationBroadcaster : MonoBehaviour
{
    public Action OnComplete { get; set; }

    public void HandleAnimationComplete()
    {
        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}
