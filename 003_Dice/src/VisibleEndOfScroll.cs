/*
 * Shows _targetItem while the ScrollRect sits at its bottom and hides it otherwise, checked every
 * LateUpdate.
 */
using RentaFen;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class VisibleEndOfScroll : MonoBehaviour
{
    const float _positionThreshold = 0.001f;

    [SerializeField] ViewModel _targetItem;

    ScrollRect _scrollRect;

	void Start () 
    {
        _scrollRect = GetComponent<ScrollRect>();
	}

    void LateUpdate()
    {
        // A vertical normalized position of 0 is the bottom; the threshold absorbs float error.
        if (_scrollRect.normalizedPosition.y <= _positionThreshold)
        {
            // Transitions are skipped while one is running, so a transition is never restarted
            // mid-way.
            if (!_targetItem.gameObject.activeSelf && !_targetItem.IsTransitioning)
            {
                _targetItem.Transition(null, false);
            }
        }
        else
        {
            if (_targetItem.gameObject.activeSelf && !_targetItem.IsTransitioning)
            {
                _targetItem.TransitionOut(false);
            }
        }
    }
}
