using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RentaFen
{
    /// <summary>A binding that calls a method on the ViewModel when another object is dragged into it</summary>
    public class DropBinding : CommandBinding, IDropHandler
    {
        #region IDropHandler

        public void OnDrop(PointerEventData eventData)
        {
            System.Type argType = ArgumentType;
            // When the method takes one parameter, the dragged object's component of that type is
            // passed. A null result leads to the tag or parameter path in Invoke.
            if (argType == null)
            {
                Invoke();
            }
            else
            {
                Invoke(eventData.pointerDrag.GetComponent(argType));
            }
        }

        #endregion
    }
}
