/*
 * On click, transitions out the nearest ViewModel on this object or on one of its parents.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace RentaFen
{
	public class TransitionOutButton : MonoBehaviour, IPointerClickHandler
	{
		public void OnPointerClick(PointerEventData eventData)
		{
			GetComponentInParent<ViewModel>().TransitionOut();
		}
	}
}
