/*
 * Keeps the detail overlay's horizontal page-snap scroll rect on the right page. Domain events
 * from VanityOverlayViewModel drive it: an "opened" event jumps straight to a page and "page
 * change" events step one page back or forward. Each time it is enabled, it also waits two
 * end-of-frame points and then snaps to the overlay's StartingFocusItemIndex, if the overlay
 * service exists.
 */
using UnityEngine;
using TorneVik.Client.Services;
using System.Collections;
using Dice.Client;
using TorneVik.Common;

public class VanityDetailPageSnapHandler : MonoBehaviour 
{
	[SerializeField]
	private HorizontalPageSnapScrollRect _pageSnapScrollRect;
	
	private void Awake()
	{
		// Falls back to a scroll rect on the same GameObject when none is assigned in the
		// inspector. The handlers below still check for null in case neither is found.
		if (_pageSnapScrollRect == null)
		{
			_pageSnapScrollRect = gameObject.GetComponent<HorizontalPageSnapScrollRect>();
		}
		
		DomainEvents.RegisterDomainEventHandler<VanityDetailsOverlayOpenedEvent>((VanityDetailsOverlayOpenedEvent evt) => 
		                                                                         {
			if (_pageSnapScrollRect != null)
			{
				_pageSnapScrollRect.InstantlySnapToPage(evt.pageOpened, true, true);
			}
		});

		DomainEvents.RegisterDomainEventHandler<VanityDetailsPageChangeEvent>((VanityDetailsPageChangeEvent evt) => 
		                                                                      {
			if (_pageSnapScrollRect != null)
			{
				if (evt.scrolledPrevious)
				{
					_pageSnapScrollRect.PreviousPage();
				}
				else
				{
					_pageSnapScrollRect.NextPage();
				}
			}
		});		
	}
	
	private void OnEnable()
	{
		StartCoroutine(SnapToStartPageDeferred());
	}
	
	private IEnumerator SnapToStartPageDeferred()
	{
		// The snap is delayed by two end-of-frame waits after enabling, so the overlay index is
		// read later than OnEnable itself.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		//It's possible that we may disable the scroll rect in the middle of snapping to a page.
		if (CommonServiceFactory.ServiceExists<VanityOverlayViewModel>())
        {
        	VanityOverlayViewModel overlayVM = CommonServiceFactory.GetService<VanityOverlayViewModel>();

			if (_pageSnapScrollRect != null && overlayVM != null)
			{
				// Unlike the opened-event handler, this snap passes false as the last argument.
				_pageSnapScrollRect.InstantlySnapToPage(overlayVM.StartingFocusItemIndex, true, false);
			}
        }
	}
}
