/*
 * Registers a UI element with its nearest StickyScrollRect ancestor while enabled, and unregisters
 * it when disabled. If the first attempt in OnEnable fails, it tries once more a frame later.
 * StickyPoint returns the element's offset from the scroll rect's stickyObject with the content's
 * parent scaling undone. Reachable checks whether the viewport, placed with its sticky object over
 * this element, stays inside the content on all four sides. Both methods return defaults (zero, or
 * false) while the element is unregistered.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

[RequireComponent(typeof(RectTransform))]
[SelectionBase]
[ExecuteInEditMode()]
[AddComponentMenu("UI/Scroll Sticky Element", 38)]
[DisallowMultipleComponent]
// ReSharper disable once CheckNamespace
public class ScrollStickyElement : UIBehaviour
{
    /// <summary>
    /// Not serialized, so the references are always found again at runtime.
    /// </summary>
    [System.NonSerialized]
    private StickyScrollRect m_parentScrollRect;
    [System.NonSerialized]
    private Canvas m_parentCanvas;

    protected override void OnEnable()
    {
        base.OnEnable();

        SetupStickyElement();
        // A null value means no registration happened, possibly because the hierarchy is not fully
        // built yet.
        if (null == m_parentScrollRect)
        {
            // UI element parentage not complete - perform a late setup
            StartCoroutine(LateSetup());
        }
    }

    void SetupStickyElement()
    {
        m_parentScrollRect = GetComponentInParent<StickyScrollRect>();
        m_parentCanvas = GetComponentInParent<Canvas>();
        // Registration needs a Canvas ancestor and a scroll rect ancestor, and the element must
        // sit under that scroll rect's content.
        if ((null != m_parentCanvas) && (null != m_parentScrollRect) && transform.IsChildOf(m_parentScrollRect.content))
        {
            m_parentScrollRect.AddStickyElement(this);
        }
        else
        {
            // Cleared on failure so that OnDisable skips unregistering and the queries return
            // their defaults.
            m_parentScrollRect = null;
            m_parentCanvas = null;
        }
    }

    IEnumerator LateSetup()
    {
        // Waits one frame. If setup still fails, there is no further retry.
        yield return null;
        SetupStickyElement();
    }

    protected override void OnDisable()
    {
        if (null != m_parentScrollRect)
        {
            // Unregisters only when registration succeeded earlier.
            m_parentScrollRect.DelStickyElement(this);
            m_parentScrollRect = null;
            m_parentCanvas = null;
        }

        base.OnDisable();
    }

    public virtual Vector2 StickyPoint()
    {
        if ((null != m_parentCanvas) && (null != m_parentScrollRect) && (null != m_parentScrollRect.content))
        {
            Vector3 parentScaleInverse = 
                m_parentScrollRect.content.transform.localScale;
            Vector3 parentScale =
                m_parentScrollRect.content.transform.lossyScale;
            // Lossy scale divided by local scale, per axis, gives the scale of the content's
            // parents. Example: lossy (2,2,1) and local (0.5,0.5,1) give (4,4,1), so an offset of
            // (40,8) becomes (10,2). If that result is exactly one, UnscaledInverseTransform uses
            // the canvas inverse scale instead.
            Vector3 scaleFactor = new Vector3(1.0f /parentScaleInverse.x, 1.0f / parentScaleInverse.y, 1.0f / parentScaleInverse.z);
            return UnscaledInverseTransform(m_parentScrollRect.stickyObject.transform.position, this.transform.position, Vector3.Scale(parentScale, scaleFactor));
        }
        return new Vector2(0,0);
    }

    public bool Reachable()
    {
        if ((null == m_parentCanvas) || 
            (null == m_parentScrollRect) ||
            (null == m_parentScrollRect.content)||
            (null == m_parentScrollRect.viewport))
        {
            return false;
        }

        // If the view rectangle is unrestricted
        if (m_parentScrollRect.movementType == StickyScrollRect.MovementType.Unrestricted)
        {
            // Unrestricted movement lets content go anywhere, so every element is reachable.
            return true;
        }

        var viewRect = m_parentScrollRect.viewport.rect;
        var parentRect = m_parentScrollRect.content.rect;

        // transform the rectangles locally to the content
        LocallyScaleRect(ref viewRect, m_parentScrollRect.viewport.transform.lossyScale);
        // Both rects are brought into canvas-local units before their edges are compared.
        LocallyScaleRect(ref parentRect, m_parentScrollRect.content.transform.lossyScale);

        // Passing Vector3.one selects the canvas inverse scale.
        Vector2 stickyPoint = UnscaledInverseTransform(m_parentScrollRect.viewport.transform.position,
            m_parentScrollRect.stickyObject.transform.position, Vector3.one);
        Vector2 childPoint = UnscaledInverseTransform(m_parentScrollRect.content.transform.position,
            this.transform.position, Vector3.one);

        // The rect position is the min corner, so this difference gives the left and bottom
        // distances. Example: a viewport rect with min (-50,-100), size 100x200 and the sticky
        // object at (0,0) gives left 50, bottom 100, right 50 and top 100.
        var smallRect = new AsymmetricRect(stickyPoint - viewRect.position, viewRect.width, viewRect.height);
        var bigRect = new AsymmetricRect(childPoint - parentRect.position, parentRect.width, parentRect.height);

        // Each viewport edge distance around the sticky object must not exceed the content edge
        // distance around this element.
        return smallRect <= bigRect;
    }

    private Vector3 UnscaledInverseTransform(Vector3 origin, Vector3 point, Vector3 unscaleFactor)
    {
        // if we are in local space of the canvas, the reverse the scale of the sticky element must be used
        Vector3 reverseScale = Vector3.one == unscaleFactor ? UnscaleFactors() : new Vector3(1.0f / unscaleFactor.x, 1.0f / unscaleFactor.y, 1.0f / unscaleFactor.z);
        return Vector3.Scale(reverseScale, (point - origin));
    }

    // transform a rectangle from global to canvas local space
    private void LocallyScaleRect(ref Rect origin, Vector3 lossyScale)
    {
        // undo unknown local scaling of the canvas (no it's not the same as transform.localscale)
        // the unscaled factor can be computed only at canvas level, so do it here
        Vector3 unscaleFactor = UnscaleFactors();
        // Multiplying by the canvas inverse scale leaves the scale relative to the canvas.
        lossyScale = Vector3.Scale(unscaleFactor, lossyScale);
        origin.min = Vector3.Scale(lossyScale, origin.min);
        origin.max = Vector3.Scale(lossyScale, origin.max);
    }

    private Vector3 UnscaleFactors()
    {
        Vector3 globalScale = m_parentCanvas.transform.lossyScale;
        // Inverts the canvas's world scale per axis, so canvas-world offsets turn back into
        // canvas-local ones.
        return new Vector3(1.0f / globalScale.x, 1.0f / globalScale.y, 1.0f / globalScale.z);
    }
}
