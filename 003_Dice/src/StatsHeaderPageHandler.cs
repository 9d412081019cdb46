/*
 * Keeps the header's snap scroll rect and StatsHeaderViewModel in step. Page changes from the
 * scroll rect update the view model's stats page, and scroll or cell-selected domain events move
 * the scroll rect.
 */
using Opencoding.CommandHandlerSystem;
using TorneVik.Common;
using TorneVik.Client.Services;
using UnityEngine;

[RequireComponent(typeof(HorizontalPageSnapScrollRect))]
public class StatsHeaderPageHandler : MonoBehaviour
{
	[SerializeField]
	private int pageOffset = 0;

	private HorizontalPageSnapScrollRect _pageSnapScrollRect;
	private StatsHeaderViewModel _statsHeaderViewModel;
	
	private void Start()
	{
		_statsHeaderViewModel = CommonServiceFactory.GetService<StatsHeaderViewModel>();

		_pageSnapScrollRect = GetComponent<HorizontalPageSnapScrollRect>();
		// Removing the handler first keeps SetPage from being subscribed twice.
		_pageSnapScrollRect.OnPageChange -= SetPage;
		_pageSnapScrollRect.OnPageChange += SetPage;

		DomainEvents.RegisterDomainEventHandler<StatsHeaderScrollChangeEvent>(ScrollToPage);
		DomainEvents.RegisterDomainEventHandler<StatsHeaderCellSelectedEvent>(eve =>
		{
			// Selection events without a page leave the scroll position alone.
			if (eve.page.HasValue)
			{
				StatsHeaderScrollChangeEvent evt = new StatsHeaderScrollChangeEvent();
				evt.pageScrolledTo = eve.page.Value;
				ScrollToPage(evt);
			}
		});
	}

	public void ScrollToPage(StatsHeaderScrollChangeEvent scrollPageChangeEvent)
	{
		if (scrollPageChangeEvent != null)
		{
			if(gameObject.activeInHierarchy)
			{
				// Pages are shifted and negated, so with pageOffset 1, page 3 snaps to -2. An
				// inactive object jumps there instantly instead of animating.
				_pageSnapScrollRect.SnapToPage( -1 * (scrollPageChangeEvent.pageScrolledTo - pageOffset) );
			}
			else
			{
				_pageSnapScrollRect.InstantlySnapToPage( -1 * (scrollPageChangeEvent.pageScrolledTo - pageOffset) );
			}
		}
	}

	private void SetPage(int page)
	{
		// For example, page -3 with pageOffset 0 selects stats page 3.
		_statsHeaderViewModel.ChangeStatsPage(Mathf.Abs(page + pageOffset));
	}
}
