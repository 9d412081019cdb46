/*
 * Extends ScrollRect so that, once a drag ends, the content glides to the nearest reachable
 * registered element. The glide subtracts that element's StickyPoint from the content position.
 * _target is the element being glided to, and _current is the last one reached. LateUpdate moves
 * the content linearly over snapDuration, then moves the target into _current and raises
 * onStickyReached when the element changed. Starting a drag cancels any glide.
 * GotoNext/GotoPrevious step through the reachable elements in sibling order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A scroll rect that, once the user lets go, glides its content so that the nearest reachable
/// ScrollStickyElement sits on stickyObject, and reports each newly reached element through
/// onStickyReached (previous, current). Elements register themselves when enabled.
/// </summary>
public class StickyScrollRect : ScrollRect
{
    /// <summary>
    /// A concrete, serializable subclass lets Unity serialize the generic event and show it in the
    /// inspector.
    /// </summary>
    [Serializable]
    public class StickyReachedEvent : UnityEvent<ScrollStickyElement, ScrollStickyElement> { }

    [Tooltip("The point the sticky elements are pulled to")]
    public RectTransform stickyObject;

    [Tooltip("Seconds a glide to an element takes")]
    public float snapDuration = 0.25f;

    public StickyReachedEvent onStickyReached = new StickyReachedEvent();

    private readonly List<ScrollStickyElement> _elements = new List<ScrollStickyElement>();
    private ScrollStickyElement _current;
    private ScrollStickyElement _target;
    private bool _isDragging;
    private Vector2 _glideFrom;
    private Vector2 _glideTo;
    private float _glideTime;

    public void AddStickyElement(ScrollStickyElement element)
    {
        // Registering the same element twice has no effect.
        if (!_elements.Contains(element))
        {
            _elements.Add(element);
        }
    }

    public void DelStickyElement(ScrollStickyElement element)
    {
        _elements.Remove(element);
        // Forgetting a removed element stops a glide toward it, and the next element reached then
        // reports null as the previous one.
        if (_target == element)
        {
            _target = null;
        }
        if (_current == element)
        {
            _current = null;
        }
    }

    public void GotoNextStickyElement()
    {
        GotoNeighbour(1);
    }

    public void GotoPreviousStickyElement()
    {
        GotoNeighbour(-1);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        _isDragging = true;
        // Clearing the target stops LateUpdate from moving the content while the finger does.
        _target = null;
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        _isDragging = false;
        // Squared length orders elements the same way as length does, without a square root.
        var nearest = Reachable().OrderBy(e => e.StickyPoint().sqrMagnitude).FirstOrDefault();
        if (nearest != null)
        {
            GlideTo(nearest);
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (_isDragging || _target == null || content == null)
        {
            return;
        }

        _glideTime += Time.deltaTime;
        // With snapDuration 0.25 and frames of 0.1 s, t goes 0.4, 0.8, 1.0. A duration of zero or
        // less lands in a single frame.
        var t = snapDuration > 0 ? Mathf.Clamp01(_glideTime / snapDuration) : 1f;
        content.anchoredPosition = Vector2.Lerp(_glideFrom, _glideTo, t);
        if (t >= 1f)
        {
            // Zeroing the scroll velocity keeps inertia from carrying the content past the
            // element.
            StopMovement();
            var previous = _current;
            _current = _target;
            _target = null;
            // Gliding back to the current element raises no event.
            if (previous != _current)
            {
                onStickyReached.Invoke(previous, _current);
            }
        }
    }

    /// <summary>
    /// The reachable elements in the order they sit in the content.
    /// </summary>
    private IEnumerable<ScrollStickyElement> Reachable()
    {
        // Sibling index orders elements only within their own parent.
        return _elements.Where(e => e != null && e.isActiveAndEnabled && e.Reachable())
            .OrderBy(e => e.transform.GetSiblingIndex());
    }

    private void GotoNeighbour(int step)
    {
        var ordered = Reachable().ToList();
        if (ordered.Count == 0)
        {
            return;
        }
        var from = _target ?? _current;
        // When there is no current or target element, or it is no longer reachable, the first
        // element is chosen whatever the step. The clamp makes stepping past either end re-glide
        // to the end element. For example, with three elements and the current one at index 2,
        // stepping +1 stays at index 2.
        var index = from == null ? -1 : ordered.IndexOf(from);
        index = index < 0 ? 0 : Mathf.Clamp(index + step, 0, ordered.Count - 1);
        GlideTo(ordered[index]);
    }

    private void GlideTo(ScrollStickyElement element)
    {
        StopMovement();
        _target = element;
        _glideTime = 0;
        // The glide starts from wherever the content is now, so a glide that starts mid-glide
        // continues smoothly.
        _glideFrom = content.anchoredPosition;
        _glideTo = _glideFrom - element.StickyPoint();
    }
}
