/*
 * Resizes its own RectTransform to the summed width, height or both of a list of other
 * RectTransforms, checking every frame. Update compares each tracked rect with the size recorded
 * for it on the previous frame and calls DoUpdateBounds on any change, which recomputes the sums
 * over all tracked rects. _previousValues is created in Start with one entry per tracked
 * transform, so that array's length must stay the same afterward.
 */
using UnityEngine;

public class DependentExpandingRectTransform : MonoBehaviour 
{
    [SerializeField]
    private ExpansionTypes _expansionType;

    [SerializeField]
    private RectTransform[] _transformsToFit;

    RectTransform _rectTransform;
    Vector2[] _previousValues;

	void Start () 
    {
        _rectTransform = gameObject.GetComponent<RectTransform>();
        // Starts zeroed, so any tracked rect with a nonzero size causes a resize on the first
        // Update.
        _previousValues = new Vector2[_transformsToFit.Length];
	}

    void Update()
    {
        for (int i = 0; i < _transformsToFit.Length; i++)
        {
            // In Both mode this keeps a width change from causing a second resize for the same
            // rect's height, since DoUpdateBounds already sets both axes.
            bool boundsUpdated = false;

            if (_expansionType == ExpansionTypes.Horizontal 
                || _expansionType == ExpansionTypes.Both)
            {
                if (_transformsToFit[i].rect.width != _previousValues[i].x)
                {
                    DoUpdateBounds();
                    boundsUpdated = true;
                }
            }

            if (!boundsUpdated && (_expansionType == ExpansionTypes.Vertical
                || _expansionType == ExpansionTypes.Both))
            {
                if (_transformsToFit[i].rect.height != _previousValues[i].y)
                {
                    DoUpdateBounds();
                }
            }

            // Recorded after the check so the next frame compares against this frame's size.
            _previousValues[i] = new Vector2(_transformsToFit[i].rect.width,
                _transformsToFit[i].rect.height);
        }
    }

    private void DoUpdateBounds()
    {
        if (  _rectTransform != null )
        {
            if (_expansionType == ExpansionTypes.Vertical)
            {
                _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                    SumSize(ExpansionTypes.Vertical));
            }
            else if (_expansionType == ExpansionTypes.Horizontal)
            {
                _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    SumSize(ExpansionTypes.Horizontal));
            }
            else if (_expansionType == ExpansionTypes.Both)
            {
                _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    SumSize(ExpansionTypes.Horizontal));
                _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                    SumSize(ExpansionTypes.Vertical));
            }
        }
    }

    private float SumSize(ExpansionTypes dimension)
    {
        float totalSize = 0f;
        // Plain sum that ignores spacing and position. Example: heights 30, 40 and 50 give 120.
        for (int i = 0; i < _transformsToFit.Length; i++)
        {
            if (dimension == ExpansionTypes.Vertical)
            {
                totalSize += _transformsToFit[i].rect.height;
            }
            else if (dimension == ExpansionTypes.Horizontal)
            {
                totalSize += _transformsToFit[i].rect.width;
            }
        }

        return totalSize;
    }

    public enum ExpansionTypes
    {
        Horizontal,
        Vertical,
        Both
    }
}
