/*
 * Fades a CanvasGroup in as its transform nears the closest of several targets, and fires a
 * UnityEvent whenever that closest target changes. Each frame, Update either recomputes the
 * closest target and sets alpha from a distance ratio, or, when not dragging and not allowed to
 * run idle, drops alpha to zero once. With MaxDistanceIsInitialPosition set, MaxDistance is
 * replaced by the object's own position on the first frame a drag is seen.
 */
using UnityEngine;
using UnityEngine.Events;

using RentaFen;

[System.Serializable]
public class ChangeAlphaWithDragDistanceEvent : UnityEvent<Transform>
{
}

[RequireComponent(typeof(CanvasGroup))]
public class ChangeAlphaWithDragDistance : MonoBehaviour
{
    #region Public Properties

    public Transform[] Targets;
    public Drag Drag;
    /// <summary>
    /// A world position, not a length: the fade range is the distance from this point to the
    /// closest target.
    /// </summary>
    public Vector3 MaxDistance;
    public bool MaxDistanceIsInitialPosition;

    /// <summary>
    /// If false, alpha adjustment only takes effect when Drag.IsDragging is true.
    /// </summary>
    public bool ChangeAlphaWhenNotDragging;
    public ChangeAlphaWithDragDistanceEvent OnClosestTargetDidChange;

    #endregion Public Properties

    #region Private Properties

    private Transform closestTarget;
    /// <summary>
    /// True once MaxDistance is settled; Start sets it at once unless MaxDistance has to wait for
    /// the first drag.
    /// </summary>
    private bool initialPositionSet;
    private float currentAlpha;

    #endregion Private Properties

    #region Private Methods

    /// <summary>
    /// Returns the closest target Transform to our transform
    /// </summary>
    /// <returns>The closest target.</returns>
    private Transform findClosestTarget()
    {
        Transform result = null;
        // Ties keep the earlier target, because only a strictly smaller distance replaces the
        // result; an empty Targets array returns null.
        foreach (Transform target in Targets)
        {
            if (result == null)
            {
                result = target;
            }
            else if (Vector3.Distance(transform.position, target.position) < Vector3.Distance(transform.position, result.position))
            {
                result = target;
            }
        }

        return result;
    }

    #endregion Private Methods

    #region Monobehaviour

    private void Start()
    {
        if (!MaxDistanceIsInitialPosition)
        {
            initialPositionSet = true;
        }
    }

    private void Update()
    {
        if (Drag != null && Drag.IsDragging && MaxDistanceIsInitialPosition && !initialPositionSet)
        {
            MaxDistance = transform.position;
            initialPositionSet = true;
        }

        if ((initialPositionSet && ChangeAlphaWhenNotDragging) || (Drag != null && Drag.IsDragging))
        {
            Transform shouldBecomeClosest = findClosestTarget();
            if(shouldBecomeClosest != closestTarget)
            {
                closestTarget = shouldBecomeClosest;
                OnClosestTargetDidChange.Invoke(shouldBecomeClosest);
            }

            if (closestTarget != null)
            {
                float maxDist = Vector3.Distance(MaxDistance, closestTarget.position);
                float actDist = Mathf.Clamp(Vector3.Distance(transform.position, closestTarget.position), 0f, maxDist);
                // Alpha is one minus the clamped distance ratio. Example: maxDist 200 and a
                // current distance of 50 give 1 - 0.25 = 0.75, and any distance at or beyond 200
                // gives 0.
                GetComponent<CanvasGroup>().alpha = currentAlpha = 1f - (actDist / maxDist);
            }
        }
        else if (currentAlpha > 0f)
        {
            // Written only while currentAlpha is above zero, so the CanvasGroup is not set again
            // on every idle frame.
            GetComponent<CanvasGroup>().alpha = currentAlpha = 0f;
        }
    }

    #endregion Monobehaviour
}
