using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RentaFen
{
    /// <summary>A binding that calls a method on the ViewModel when a drag is concluded on a GameObject</summary>
    public class EndDragBinding : CommandBinding, IEndDragHandler
    {
        #region IEndDragHandler

        public void OnEndDrag(PointerEventData eventData)
        {
            // The method is called with no custom argument, so Invoke picks the tag or component
            // argument as usual.
            Invoke();
        }

        #endregion
    }
}
