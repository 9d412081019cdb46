using TorneVik.Client.Services;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RentaFen
{
	/// <summary>A binding that calls a method on the ViewModel when the mouse cursor is hovered over the GameObject and the mouse button is currently down</summary>
	public class HoverBinding : CommandBinding, IPointerEnterHandler
	{
		#region IPointerEnterHandler

        public void OnPointerEnter(PointerEventData eventData)
		{
            // This fires only while the pointer is held, for example when dragging a finger across
            // several items.
            if (MojoApplication.Instance.Input.IsPointerDown)
				Invoke();
		}

		#endregion
	}
}
