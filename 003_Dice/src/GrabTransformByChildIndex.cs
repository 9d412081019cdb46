/*
 * Returns the child of _root at _index, counted from the last child when _bottomUp is set. For
 * example, with 5 children, index 0 gives child 4. Returns null for a missing _root or an
 * out-of-range index.
 */
using UnityEngine;

public class GrabTransformByChildIndex : GrabTransform
{
    [SerializeField]
    private Transform _root;
    [SerializeField]
    private int _index;
    [SerializeField]
    private bool _bottomUp;

    public override Transform Grab()
    {
        if (_root == null || _index < 0 || _index >= _root.childCount)
        {
            return null;
        }

        int index = _index;
        if(_bottomUp)
        {
            index = _root.childCount - _index - 1;
        }

        return _root.GetChild(index);
    }
}
