/*
 * Orders sticky elements by where they sit among their parent's children, lowest sibling index
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollStickyElementSiblingIndexComparer : IComparer<ScrollStickyElement>
{
    public int Compare(ScrollStickyElement x, ScrollStickyElement y)
    {
        return x.transform.GetSiblingIndex() - y.transform.GetSiblingIndex();
    }
}
