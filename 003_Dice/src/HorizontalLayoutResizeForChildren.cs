/*
 * Sets this RectTransform's width to active child count × parent width × _percentageWidthOfParent.
 * It recounts children on enable and every frame in play mode, and resizes only when the count
 * changes.
 */
using UnityEngine;

public class HorizontalLayoutResizeForChildren : MonoBehaviour {

    [Tooltip("The base width of each child object is this percentage of the parent width (ex: 0.1 is 10%)")]
    [SerializeField]
    private float _percentageWidthOfParent;

    private int _numChildren;

    void OnEnable()
    {
        _numChildren = transform.ActiveChildCount();
        ResizeRect();
    }

    private void ResizeRect()
    {
        RectTransform thisRect = transform as RectTransform;
        RectTransform parentRect = transform.parent as RectTransform;

        // For example, 4 active children, a parent 800 wide and 0.1 give a width of 320. The
        // height is kept.
        thisRect.sizeDelta = new Vector2((float)(_numChildren * parentRect.rect.width * _percentageWidthOfParent), thisRect.sizeDelta.y);
    }

    void Update()
    {
        // Outside play mode the width is updated only by OnEnable.
        if (!Application.isPlaying)
            return;
        
        int childTemp;
        if((childTemp = transform.ActiveChildCount()) != _numChildren)
        {
            _numChildren = childTemp;
            ResizeRect();
        }
     
    }
}
