using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RentaFen
{
	/// <summary>
	/// A binding that invokes when the pointer is pressed down over the object.
	/// </summary>
	public class PointerDownBinding : CommandBinding, IPointerDownHandler
	{
		public void OnPointerDown(PointerEventData eventData)
		{
			Selectable selectable = GetComponent<Selectable>();
			// Objects without a Selectable always fire; otherwise only while interactable.
			if (selectable == null || selectable.IsInteractable()) {
				Invoke(null);
			}
		}
	}
}
