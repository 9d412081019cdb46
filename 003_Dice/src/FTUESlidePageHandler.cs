using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;

[RequireComponent(typeof(HorizontalPageSnapScrollRect))]
public class FTUESlidePageHandler : MonoBehaviour {

    [SerializeField]
    private int pageOffset = 0;

    private HorizontalPageSnapScrollRect _pageSnapScrollRect;
    private IDomainEventHandler<FTUEScrollToPageEvent> _scrollToPageHandler;

	// Use this for initialization
	void Start () {
        _pageSnapScrollRect = GetComponent<HorizontalPageSnapScrollRect>();
        _scrollToPageHandler = DomainEvents.RegisterDomainEventHandler<FTUEScrollToPageEvent>(ScrollToPage);
    }

    void OnDestroy()
    {
        DomainEvents.UnregisterDomainEventHandler(_scrollToPageHandler);
    }

    /// <summary>
    /// Pages are numbered from the event counted relative to pageOffset and negated for the snap
    /// direction; with offset 1, page 3 snaps to -2.
    /// </summary>
    public void ScrollToPage(FTUEScrollToPageEvent scrollPageChangeEvent)
    {
        if (scrollPageChangeEvent != null)
        {
             // The null check skips events raised without data; the handler is removed when this
             // object is destroyed.
             _pageSnapScrollRect.SnapToPage(-1 * (scrollPageChangeEvent.pageScrolledTo - pageOffset), true);
        }
    }
}
