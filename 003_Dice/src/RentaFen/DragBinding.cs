using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RentaFen
{
    /// <summary>A binding that calls a method on the ViewModel with a Vector2 representing the drag motion</summary>
    public class DragBinding : CommandBinding, IDragHandler
    {
        #region IDragHandler

        public void OnDrag(PointerEventData eventData)
        {
            // The argument is the total offset since the press, not the change since the last
            // frame.
            Invoke(eventData.position - eventData.pressPosition);
        }

        #endregion
    }
}
