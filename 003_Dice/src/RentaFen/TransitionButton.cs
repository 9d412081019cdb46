/*
 * On click, transitions from source to destination, and passes this object's Segue along when one
 * exists. If source is unset, the nearest parent ViewModel is used instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace RentaFen
{
	public class TransitionButton : MonoBehaviour, IPointerClickHandler
	{
		[Tooltip("Which view should we transition FROM when this is clicked? Leave empty to automatically transition from the nearest parent")]
		public ViewModel source;

		[Tooltip("Which view should we transition TO when this is clicked?")]
		public ViewModel destination;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (source == null)
			{
				// The parent that is found is stored in source, so later clicks reuse it without
				// searching again.
				source = GetComponentInParent<ViewModel>();
				if (source == null)
				{
					Debug.LogWarning("No ViewModel to transition from - ignoring click!", this);
				}
			}
			if (source != null)
			{
				Segue segue = GetComponent<Segue>();
				if (segue != null)
				{
					source.TransitionTo(segue, destination);
				}
				else
				{
					source.TransitionTo(destination);
				}
			}
		}
	}
}
