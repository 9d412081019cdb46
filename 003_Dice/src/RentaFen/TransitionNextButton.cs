/*
 * On Start, links the ViewModels under container into a previous/next chain. On click, the first
 * active child with a ViewModel moves forward or back along that chain.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace RentaFen
{
	public class TransitionNextButton : MonoBehaviour, IPointerClickHandler
	{
		[Tooltip("Which GameObject is the parent of the set of view models to transition to/from in sequence?")]
		public GameObject container;

		[Tooltip("If checked, then transition to the NEXT ViewModel when clicked. Otherwise, transition to the PREVIOUS.")]
		public bool isNext;

		void Start()
		{
			ViewModel prevViewModel = null;
			for (int i = 0; i < container.transform.childCount; i++)
			{
				ViewModel vm = container.transform.GetChild(i).GetComponent<ViewModel>();
				if (vm != null)
				{
					// Linking stops at the first child whose NextViewModel is already set. That
					// child and every later one keep their existing links.
					if(vm.NextViewModel != null)
						break;
					vm.PreviousViewModel = prevViewModel;
					if (i < (container.transform.childCount - 1))
					{
						// The next link is the following child's ViewModel, which is null when
						// that child has none. The last child gets no next link.
						vm.NextViewModel = container.transform.GetChild(i + 1).GetComponent<ViewModel>();
					}
					prevViewModel = vm;
				}
			}
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			for (int i = 0; i < container.transform.childCount; i++)
			{
				var vmObj = container.transform.GetChild(i).gameObject;
				// The break ensures that one click moves only a single view.
				if(vmObj.activeSelf)
				{
					ViewModel vm = container.transform.GetChild(i).GetComponent<ViewModel>();
					if (vm != null)
					{
						if (isNext)
						{
							vm.TransitionToNext();
						}
						else
						{
							vm.TransitionToPrevious();
						}
						break;
					}
				}
			}
		}
	}
}
