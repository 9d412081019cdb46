/*
 * Every frame, and on demand from the inspector context menu, sets this rect's horizontal size to
 * the sum of the page widths; for example, pages 300 and 450 wide give 750.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class PageSnapCustomContentSizeFitter : MonoBehaviour
{
    public RectTransform[] pages;
    private RectTransform _rectTransform;

    private void Start()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    public void LateUpdate()
    {
        FitTransform();
    }

    [ContextMenu("Fit Transform")]
    public void FitTransform()
    {
        // Fetched here as well so the context-menu call works even when Start has not run.
        if (_rectTransform == null)
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        float width = 0.0f;
        foreach (RectTransform page in pages)
        {
            width += page.rect.width;
        }
        
        _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }
}
