/*
 * Shows a paged detail overlay for vanity items. Every SetData overload first shows a single
 * starting cell for the focused item, while the page-snap scroll rect is hidden and transparent.
 * The full list then loads in a coroutine: at once if the overlay is active, otherwise after
 * HandleSegueComplete. That coroutine waits for the transition, fills OverlayData, finds the
 * focused item's index and raises VanityDetailsOverlayOpenedEvent for VanityDetailPageSnapHandler.
 * It then snaps to the index, reveals the scroll rect and hides the starting cell. Page navigation
 * and closing are forwarded as domain events or root-view-stack pops.
 */
using Dice.Client;
using RentaFen;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

/// <summary>
/// Carries the full list to page through and the item to open on; a null focus item is allowed.
/// </summary>
[System.Serializable]
public class VanityOverlayData
{
    public List<VanityItem> itemsToShow;
    public VanityItem startingFocusItem;

    public VanityOverlayData(List<VanityItem> itemsToShow, VanityItem startingFocusItem = null)
    {
        this.itemsToShow = itemsToShow;
        this.startingFocusItem = startingFocusItem;
    }
}

public class VanityOverlayViewModel : ViewModel
{
    private List<VanityItem> _itemDatasToShow;
    private VanityItem _startingFocusItem;
    private int _startingFocusItemIndex;
    /// <summary>
    /// Holds data received while inactive until HandleSegueComplete can start the deferred load; it
    /// is cleared once used.
    /// </summary>
    private VanityOverlayData _pendingData;

    [SerializeField]
    private HorizontalPageSnapScrollRect _scrollRect;
    private CanvasGroup _scrollRectCanvasGroup;
    [SerializeField]
    private VanityCollectionCellViewModel _startingCell;
    private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

    public VanityOverlayViewModel()
    {
    }

    protected virtual void OnLoaded()
    {
        CommonServiceFactory.Register(this);
        // _scrollRect must be assigned in the inspector and carry a CanvasGroup, because SetData
        // and the deferred load set its alpha.
        _scrollRectCanvasGroup = _scrollRect.GetComponent<CanvasGroup>();
        _layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>((ScreenLayoutChangedEvent evt) => 
        {
            if (this.IsActiveAndOnTopOfViewStack())
            {
                // Runs through the application-wide coroutine runner because Blink deactivates
                // this GameObject, which would stop a coroutine owned by it.
                MojoApplication.StartApplicationCoroutine(Blink());
            }
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
    }

    private IEnumerator Blink()
    {
        // Turns the overlay off for one frame and back on after a screen layout change while it is
        // on top of the view stack.
        gameObject.SetActive(false);
        yield return null;
        gameObject.SetActive(true);
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        VanityOverlayData castedData = (VanityOverlayData) data;
        // Resets the index to 0 so anything reading StartingFocusItemIndex before the deferred
        // load finishes gets the first page.
        _startingFocusItemIndex = 0;
        StartingFocusItem = castedData.startingFocusItem;
        List<VanityItem> setup = new List<VanityItem>();
        // A one-item list is published first, so bindings show just the focused item until the
        // full list is set.
        setup.Add(castedData.startingFocusItem);

        OverlayData = setup;
        _startingCell.SetData(StartingFocusItem);
        _startingCell.gameObject.SetActive(true);
        _scrollRect.gameObject.SetActive(false);
        // The scroll rect stays inactive and transparent until the deferred load has snapped it to
        // the right page, and the starting cell covers it until then.
        _scrollRectCanvasGroup.alpha = 0f;

        if (isActiveAndEnabled)
        {
            StartCoroutine(HandleDeferredLoading(castedData));
        }
        else
        {
            _pendingData = castedData;
        }
    }

    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();
        if (_pendingData != null)
        {
            StartCoroutine(HandleDeferredLoading(_pendingData));
            _pendingData = null;
        }
    }

    private IEnumerator HandleDeferredLoading(VanityOverlayData castedData)
    {
        // Waits until the view transition ends before activating the scroll rect and filling it.
        yield return new WaitWhile(() => IsTransitioning);
        _scrollRect.gameObject.SetActive(true);
        yield return null;
        StartingFocusItem = castedData.startingFocusItem;
        OverlayData = castedData.itemsToShow;
        yield return null;
        // IndexOf returns -1 when the focus item is not in the list, including a null focus item
        // from the list-only overload unless the list holds null.
        _startingFocusItemIndex = OverlayData.IndexOf(StartingFocusItem);
        DomainEvents.Raise(new VanityDetailsOverlayOpenedEvent() { pageOpened = _startingFocusItemIndex });
        // Two more frames pass between raising the opened event and the direct snap, before the
        // scroll rect is made visible.
        yield return null;
        yield return null;
        _scrollRect.InstantlySnapToPage(_startingFocusItemIndex, true, false);
        _scrollRectCanvasGroup.alpha = 1f;
        // The starting cell is hidden only after the scroll rect is visible, so something is
        // always on screen.
        _startingCell.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same steps as the object overload but typed, so callers such as the collection view skip the
    /// cast.
    /// </summary>
    public void SetData(VanityOverlayData data)
    {
        base.SetData(data);
        VanityOverlayData castedData = data;
        _startingFocusItemIndex = 0;
        StartingFocusItem = castedData.startingFocusItem;
        List<VanityItem> setup = new List<VanityItem>();
        setup.Add(castedData.startingFocusItem);

        OverlayData = setup;
        _startingCell.SetData(StartingFocusItem);
        _startingCell.gameObject.SetActive(true);
        _scrollRect.gameObject.SetActive(false);
        _scrollRectCanvasGroup.alpha = 0f;

        if (isActiveAndEnabled)
        {
            StartCoroutine(HandleDeferredLoading(castedData));
        }
        else
        {
            _pendingData = castedData;
        }
    }

    public void SetData(List<VanityItem> data)
    {
        // Builds overlay data with no focus item, so the starting cell receives a null item.
        VanityOverlayData castedData = new VanityOverlayData(data);
        base.SetData(castedData);
        _startingFocusItemIndex = 0;
        StartingFocusItem = castedData.startingFocusItem;
        List<VanityItem> setup = new List<VanityItem>();
        setup.Add(castedData.startingFocusItem);

        OverlayData = setup;
        _startingCell.SetData(StartingFocusItem);
        _startingCell.gameObject.SetActive(true);
        _scrollRect.gameObject.SetActive(false);
        _scrollRectCanvasGroup.alpha = 0f;

        if (isActiveAndEnabled)
        {
            StartCoroutine(HandleDeferredLoading(castedData));
        }
        else
        {
            _pendingData = castedData;
        }
    }

    public List<VanityItem> OverlayData
    {
        get
        {
            return _itemDatasToShow;
        }

        private set
        {
            _itemDatasToShow = value;
            RaisePropertyChanged("OverlayData", OverlayData);
        }
    }

    public VanityItem StartingFocusItem
    {
        get
        {
            return _startingFocusItem;
        }
        private set
        {
            _startingFocusItem = value;
            RaisePropertyChanged("StartingFocusItem", StartingFocusItem);
        }
    }

    public int StartingFocusItemIndex
    {
        get
        {
            return _startingFocusItemIndex;
        }
    }

    public void CloseDetailedView(object messageValue)
    {
        RootViewStack rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
        // Pops only when this overlay is the current view, so a close from a stale view does not
        // pop some other view.
        if (rootViewStack != null && rootViewStack.Current == CommonServiceFactory.GetService<VanityOverlayViewModel>())
        {
            CommonServiceFactory.GetService<RootViewStack>().Pop(null);
        }
    }

    public void NextOverlayPage()
    {
        // The scroll rect is moved by VanityDetailPageSnapHandler, which listens for this event; a
        // false flag means the next page.
        DomainEvents.Raise<VanityDetailsPageChangeEvent>(new VanityDetailsPageChangeEvent() { scrolledPrevious = false });
    }

    public void PreviousOverlayPage()
    {
        DomainEvents.Raise<VanityDetailsPageChangeEvent>(new VanityDetailsPageChangeEvent() { scrolledPrevious = true });
    }
}
