/*
 * Returns its ScrollRect's vertical position to the top on every enable and whenever
 * HandleViewOpened is called; positions already between 0.99 and 1.01 are left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// unity scroll rects are wank
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ResetScrollOnEnable : MonoBehaviour
{
    private ScrollRect _scrollRect;

    private void OnEnable()
    {
        ResetScroll();
    }

    public void HandleViewOpened()
    {
        ResetScroll();
    }

    private void ResetScroll()
    {
        if (_scrollRect == null)
        {
            _scrollRect = GetComponent<ScrollRect>();
        }

        if (_scrollRect.verticalNormalizedPosition < .99f || _scrollRect.verticalNormalizedPosition > 1.01f)
        {
            _scrollRect.verticalNormalizedPosition = 1.0f;
        }
    }
}
