/*
 * After the base binding handles a new value, moves lastItemInList to the final sibling position
 * under its parent, so it stays after the bound items.
 */
using RentaFen;
using UnityEngine;

public class KeepLastCollectionBinding : CollectionBinding
{
    [SerializeField]
    protected GameObject lastItemInList;

    protected override void ReceiveValue(object val)
    {
        base.ReceiveValue(val);

        if (this.lastItemInList != null)
        {
            this.lastItemInList.transform.SetSiblingIndex(this.lastItemInList.transform.parent.childCount - 1);
        }
    }
}
