/*
 * Turns a ScrollRect into a horizontal pager in which SnapToPage places page p at content x = p *
 * pageWidth + pageWidth / 2. LateUpdate measures content speed and, once a drag or scroll has
 * slowed to minSpeed, rounds to the nearest page and calls SnapToPage. SnapToPage animates there
 * through the SnapPageLerp coroutine, or jumps when the object is inactive. NextPage,
 * PreviousPage, FirstPage, InstantlySnapToPage and an optional marquee coroutine change pages from
 * code. All of these paths share _currentPage, _isSnapping and _hasSnappedPosition, and
 * OnPageChange reports page changes to listeners.
 */
using System;
using System.Collections;

using Dice.Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HorizontalPageSnapScrollRect : ScrollRect
{
    /// <summary>
    /// Width of one page in content anchoredPosition units. Update and ReassertParameters overwrite
    /// it from _scaleWidthToRect when _fullComponentWidthScrolling is set.
    /// </summary>
    public float pageWidth;
    /// <summary>
    /// Content speed, in units per second, at or below which released content is snapped to a page.
    /// </summary>
    public float minSpeed;
    /// <summary>
    /// Seconds the snap animation takes; SnapPageLerp divides by it.
    /// </summary>
    public float snapTransitionDuration;

    [SerializeField]
    private bool _resetPageOnDisable;
    /// <summary>
    /// Snaps to page 0 or _defaultStartPage on each enable, after resetOnEnableDelay seconds when
    /// that delay is above 0.
    /// </summary>
    public bool resetPageOnEnable;
    public float resetOnEnableDelay;
    [SerializeField]
    private bool _fullComponentWidthScrolling;
    [SerializeField]
    private bool _absoluteValuePageChange = true;
    [SerializeField]
    private RectTransform _scaleWidthToRect;
    [SerializeField]
    private bool _hardSetContentPositionOnEnable;
    [SerializeField]
    private bool _disableScrollRect;
    /// <summary>
    /// When set, SnapPageLerp raises OnPageChange as it starts, before the content moves.
    /// </summary>
    [SerializeField]
    private bool _updateIndicatorsEarly;
    [SerializeField]
    private bool _scalePagesOnEnableDelay;
    /// <summary>
    /// Starts the MarqueeAutoScroll coroutine on enable, which advances pages on a timer.
    /// </summary>
    [SerializeField]
    private bool _enableMarqueeAutoScroll;
    [SerializeField]
    private int _marqueeAutoScrollStartPage;
    [SerializeField]
    private int _marqueeAutoScrollEndPage;
    [SerializeField]
    private float _marqueeAutoScrollInterval = 10.0f;
    [SerializeField]
    private bool _marqueeAutoScrollInverse;
    /// <summary>
    /// Lets each page's MarqueeViewModel set its own wait, and switches marquee stepping to
    /// negative page numbers.
    /// </summary>
    [SerializeField]
    private bool _marqueeAllowChildControl;
    [SerializeField]
    private bool _overrideDefaultStartPage;
    [SerializeField]
    private int _defaultStartPage;
    /// <summary>
    /// When set, NextPage and PreviousPage step by one, reversed by _inverseNextAndPreviousPage.
    /// Otherwise they use negative page numbers, where page -2 is the third page.
    /// </summary>
    [SerializeField]
    private bool _simpleNextAndPreviousPage;
    [SerializeField]
    private bool _inverseNextAndPreviousPage;

    /// <summary>
    /// Active child count last seen by Update. OnEnable zeroes it so the next Update recounts and
    /// resizes the pages.
    /// </summary>
    private int _previousNumChildren;

    /// <summary>
    /// Signed content x speed measured in LateUpdate, in units per second.
    /// </summary>
    private float _contentMovementSpeed;
    private float _previousContentPosition;
    /// <summary>
    /// X distance moved faster than minSpeed since the last snap; it limits one fling to about one
    /// page.
    /// </summary>
    private float _currentDistance;

    /// <summary>
    /// Cleared when a drag or scroll ends so LateUpdate snaps once motion slows. It also starts
    /// false, so the first LateUpdate at rest snaps to the nearest page.
    /// </summary>
    private bool _hasSnappedPosition;
    /// <summary>
    /// True while a snap runs; LateUpdate skips its snap and distance checks meanwhile.
    /// </summary>
    private bool _isSnapping;
    /// <summary>
    /// Page saved for ReassertPageSnapAfterLoad when InstantlySnapToPage is called before Start.
    /// </summary>
    private int _snapToPage;
    /// <summary>
    /// Signed page index; CurrentPage returns it without taking the absolute value.
    /// </summary>
    private int _currentPage;

    private Coroutine snapRoutine;
    private Coroutine _marqueeScrollRoutine;

    /// <summary>
    /// Set in Start; until then InstantlySnapToPage defers itself by one second.
    /// </summary>
    private bool _hasFinishedInitialization;

    public delegate void OnPageChangeAction(int page);
    public event OnPageChangeAction OnPageChange;

    public delegate void OnBeginDragAction(PointerEventData eventData);
    public event OnBeginDragAction OnBeginDragEvent;

    public delegate void OnDragAction(PointerEventData eventData);
    public event OnDragAction OnDragEvent;

    public delegate void OnEndDragAction(PointerEventData eventData);
    public event OnEndDragAction OnEndDragEvent;

    public delegate void OnScrollAction(PointerEventData eventData);
    public event OnScrollAction OnScrollEvent;

    protected override void Start()
    {
        base.Start();
        if (!Application.isPlaying)
        {
            return;
        }

        if (!this._hasFinishedInitialization)
        {
            this._hasFinishedInitialization = true;
        }

        if (this.content != null)
        {
            // Seeding the previous x keeps the first LateUpdate from reading the whole distance
            // from zero as speed.
            this._previousContentPosition = this.content.anchoredPosition.x;
        }

        if (this._fullComponentWidthScrolling && this._scaleWidthToRect != null)
        {
            this.pageWidth = this._scaleWidthToRect.rect.width;
        }
    }

    IEnumerator DelayToPageSnap(int page, float delay)
    {
        yield return new WaitForSeconds(delay);
        this.SnapToPage(page);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (!Application.isPlaying)
        {
            return;
        }

        // Zeroing the count makes the next Update recount the children and reapply the page
        // widths.
        this._previousNumChildren = 0;
        if (this._scalePagesOnEnableDelay)
        {
            if (this.resetOnEnableDelay > 0.0f)
            {
                // Invoke calls methods by name, so renaming ReassertParameters or FirstPage breaks
                // these delayed calls without a compile error.
                base.Invoke("ReassertParameters", this.resetOnEnableDelay);
            }
            else
            {
                this.ReassertParameters();
            }
        }

        if (this.resetPageOnEnable)
        {
            if (this._overrideDefaultStartPage)
            {
                // The delayed coroutine needs an active object. When inactive the snap happens at
                // once, and SnapToPage then jumps instead of animating.
                if (this.resetOnEnableDelay > 0.0f && gameObject.activeInHierarchy)
                {
                    this.StartCoroutine(DelayToPageSnap(this._defaultStartPage, this.resetOnEnableDelay));
                }
                else
                {
                    this.SnapToPage(this._defaultStartPage);
                }
            }
            else
            {
                if (this.resetOnEnableDelay > 0.0f)
                {
                    // The delayed path goes through FirstPage, an instant jump, while the
                    // undelayed path animates through SnapToPage when the object is active.
                    base.Invoke("FirstPage", this.resetOnEnableDelay);
                }
                else
                {
                    this.SnapToPage(0);
                }
            }
        }

        if (this._hardSetContentPositionOnEnable)
        {
            // -pageWidth / 2 is the x that InstantlySnapToPage gives page 0; a width of 400 puts
            // the content at -200.
            this.content.anchoredPosition = new Vector2(-this.pageWidth * 0.5f, 0.0f);
        }

        if (this._enableMarqueeAutoScroll)
        {
            this.StartOrRestartCoroutine(ref _marqueeScrollRoutine, this.MarqueeAutoScroll());
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (this._resetPageOnDisable)
        {
            // Places the content at _defaultStartPage with SnapToPage's formula and sets
            // _currentPage without raising OnPageChange; page 1 with width 400 gives x 600.
            this.content.anchoredPosition = new Vector2(this._defaultStartPage * this.pageWidth + this.pageWidth * 0.5f, this.content.anchoredPosition.y);
            this._currentPage = this._defaultStartPage;
        }
    }

    /// <summary>
    /// Loops forever; Unity stops it when the object is disabled, and OnEnable restarts it.
    /// </summary>
    protected IEnumerator MarqueeAutoScroll()
    {
        while(true)
        {
            float autoScrollInterval = this._marqueeAutoScrollInterval;
            if (this._marqueeAllowChildControl)
            {
                var marqueeComponents = base.GetComponentsInChildren<MarqueeViewModel>();
                if (marqueeComponents != null && marqueeComponents.Length > 0)
                {
                    // Picks the MarqueeViewModel whose index is the page's distance from the start
                    // page, so page -3 with start page 0 reads the fourth one. An out-of-range
                    // index or a duration of 0 or less keeps the default interval.
                    int selectedMarquee = Mathf.Abs(this._currentPage) - Mathf.Abs(this._marqueeAutoScrollStartPage);
                    if (selectedMarquee >= 0 && selectedMarquee < marqueeComponents.Length && marqueeComponents[selectedMarquee] != null)
                    {
                        autoScrollInterval = marqueeComponents[selectedMarquee].DurationSeconds;
                        if (autoScrollInterval <= 0.0f)
                        {
                            autoScrollInterval = this._marqueeAutoScrollInterval;
                        }
                    }
                }

                yield return new WaitForSeconds(autoScrollInterval);
                if (gameObject.activeInHierarchy)
                {
                    // Steps to the next negative page, so with 4 children -1 goes to -2. It
                    // returns to the start page only once the page is below -(children - 1).
                    if (this._currentPage >= -1 * (this._previousNumChildren - 1))
                    {
                        this.SnapToPage(-1 * (Mathf.Abs(this._currentPage) + 1));
                    }
                    else
                    {
                        this.SnapToPage(this._marqueeAutoScrollStartPage);
                    }
                }
            }
            else
            {
                yield return new WaitForSeconds(autoScrollInterval);
                if (gameObject.activeInHierarchy)
                {
                    // Only an exact match with the end page wraps; otherwise it steps one page in
                    // the chosen direction.
                    if (this._currentPage == this._marqueeAutoScrollEndPage)
                    {
                        this.SnapToPage(this._marqueeAutoScrollStartPage);
                    }
                    else
                    {
                        if (this._marqueeAutoScrollInverse)
                        {
                            this.SnapToPage(this._currentPage - 1);
                        }
                        else
                        {
                            this.SnapToPage(this._currentPage + 1);
                        }
                    }
                }
            }
            
        }        
    }

    /// <summary>
    /// Refreshes pageWidth from _scaleWidthToRect; OnEnable runs it right away or after
    /// resetOnEnableDelay.
    /// </summary>
    protected void ReassertParameters()
    {
        if (this._fullComponentWidthScrolling && this._scaleWidthToRect != null)
        {
            this.pageWidth = this._scaleWidthToRect.rect.width;
        }
    }

    void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (this._fullComponentWidthScrolling)
        {
            // With _fullComponentWidthScrolling on, _scaleWidthToRect must be assigned, since it
            // is read here with no null check.
            if (!Mathf.Approximately(this.pageWidth, this._scaleWidthToRect.rect.width))
            {
                this.pageWidth = this._scaleWidthToRect.rect.width;
            }
        }

        int childCount = this.content.ActiveChildCount();

        // Child widths are refreshed only when the active child count changes; OnEnable zeroing
        // the count forces one refresh.
        if (this.content != null && childCount != this._previousNumChildren)
        {
            this._previousNumChildren = childCount;
            // One page or none leaves nothing to scroll, so drags, scrolls and LateUpdate are
            // switched off.
            this._disableScrollRect = this._previousNumChildren <= 1;

            foreach (LayoutElement element in this.content.gameObject.GetComponentsInChildren<LayoutElement>())
            {
                // Only direct children of content count as pages; nested LayoutElements keep their
                // widths.
                if (element.gameObject.transform.parent == this.content.transform)
                {
                    element.minWidth = this.pageWidth;
                }
            }
        }
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        // While scrolling is disabled, drags are swallowed and their events are not raised.
        if (!this._disableScrollRect)
        {
            base.OnBeginDrag(eventData);

            if (this.OnBeginDragEvent != null)
            {
                this.OnBeginDragEvent(eventData);
            }
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (!this._disableScrollRect)
        {
            base.OnDrag(eventData);

            if (this.OnDragEvent != null)
            {
                this.OnDragEvent(eventData);
            }
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (this._disableScrollRect)
        {
            return;
        }

        base.OnEndDrag(eventData);
        // Clearing the flag lets LateUpdate snap once the released content slows to minSpeed.
        this._hasSnappedPosition = false;

        if (this.OnEndDragEvent != null)
        {
            this.OnEndDragEvent(eventData);
        }
    }

    public override void OnScroll(PointerEventData data)
    {
        if (this._disableScrollRect)
        {
            return;
        }

        base.OnScroll(data);
        this._hasSnappedPosition = false;

        if (this.OnScrollEvent != null)
        {
            this.OnScrollEvent(data);
        }
    }

    protected override void LateUpdate()
    {
        // Returning before base.LateUpdate also halts ScrollRect's own inertia and elastic updates
        // while disabled.
        if (this._disableScrollRect)
        {
            return;
        }

        base.LateUpdate();

        if (!Application.isPlaying)
        {
            return;
        }

        if (this.content != null)
        {
            // Speed is the x change since the last frame per second, so 12 units in 0.02 s gives
            // 600.
            this._contentMovementSpeed = (this.content.anchoredPosition.x - this._previousContentPosition) / Time.deltaTime;

            if (!this._isSnapping)
            {
                if (!this._hasSnappedPosition && Mathf.Abs(this._contentMovementSpeed) <= this.minSpeed)
                {
                    Vector2 currentPosition = this.content.anchoredPosition;
                    // Inverts SnapToPage's formula: width 100 and x 230 give round(1.8) = 2, with
                    // target x 250.
                    int page = Mathf.RoundToInt((currentPosition.x - this.pageWidth * 0.5f) / this.pageWidth);

                    this._previousNumChildren = this.content.ActiveChildCount();
                    this._disableScrollRect = this._previousNumChildren <= 1;

                    this.SnapToPage(page);
                    this._hasSnappedPosition = true;

                    // StopMovement drops ScrollRect's leftover velocity so inertia stops pushing
                    // the content during the snap.
                    this.StopMovement();
                    this._currentDistance = 0.0f;
                }
                if (Mathf.Abs(this._contentMovementSpeed) > this.minSpeed)
                {
                    this._currentDistance += (this.content.anchoredPosition.x - this._previousContentPosition);

                    // Stopping once the fast motion totals one page width keeps a fling to about
                    // one page, after which the slowed content snaps.
                    if (Mathf.Abs(this._currentDistance) >= this.pageWidth)
                    {
                        this.StopMovement();
                    }
                }
            }

            this._previousContentPosition = this.content.anchoredPosition.x;
        }
    }

    /// <summary>
    /// Starts an animated move to the page and records it as _currentPage at once, before the
    /// content arrives.
    /// </summary>
    public virtual void SnapToPage(int page, bool fireEvent = true)
    {
        // A snap already in progress is cancelled so that only one coroutine drives the content.
        if (this._isSnapping && this.snapRoutine != null)
        {
            this.StopCoroutine(this.snapRoutine);
            this.snapRoutine = null;
        }

        this._isSnapping = true;
        // A coroutine needs the object active in hierarchy; otherwise the content jumps straight to the target.
        if (gameObject.activeInHierarchy)
        {
            this.snapRoutine = this.StartCoroutine(this.SnapPageLerp(page, fireEvent));
        }
        else
        {
            this.content.anchoredPosition = new Vector2(page * this.pageWidth + this.pageWidth * 0.5f, this.content.anchoredPosition.y);
            this.StopMovement();
            this._isSnapping = false;
        }

        this._currentPage = page;
        if (this._currentPage >= Int32.MaxValue || this._currentPage <= Int32.MinValue)
        {
            this._currentPage = 0;
        }

        // With fireEvent, OnPageChange fires here and again when SnapPageLerp ends, whatever
        // fireEvent is. It also fires at the start when _updateIndicatorsEarly is set. Absolute
        // mode reports page -2 as 2.
        if (fireEvent && this.OnPageChange != null)
        {
            if (this._absoluteValuePageChange)
            {
                this.OnPageChange(Mathf.Abs(this._currentPage));
            }
            else
            {
                this.OnPageChange(this._currentPage);
            }
        }
    }

    IEnumerator SnapPageLerp(int page, bool fireEvent = true)
    {
        // Only x changes; y stays where it was when the snap began.
        Vector2 targetPosition = new Vector2(page * this.pageWidth + this.pageWidth * 0.5f, this.content.anchoredPosition.y);
        Vector2 originalPosition = this.content.anchoredPosition;

        if (this._updateIndicatorsEarly)
        {
            if (fireEvent && this.OnPageChange != null)
            {
                if (this._absoluteValuePageChange)
                {
                    this.OnPageChange(Mathf.Abs(page));
                }
                else
                {
                    this.OnPageChange(page);
                }
            }
        }

        float transitionTimer = 0.0f;
        while (transitionTimer <= 1.0f)
        {
            // Vector2.Lerp clamps t to 1, so the last pass, with the timer past 1, lands exactly
            // on the target; 0.25 s at 60 fps takes 16 frames.
            transitionTimer += Time.deltaTime / this.snapTransitionDuration;
            content.anchoredPosition = Vector2.Lerp(originalPosition, targetPosition, transitionTimer);
            yield return new WaitForEndOfFrame();
        }

        this.StopMovement();
        this._isSnapping = false;

        this._currentPage = page;
        if (this.OnPageChange != null)
        {
            if (this._absoluteValuePageChange)
            {
                this.OnPageChange(Mathf.Abs(this._currentPage));
            }
            else
            {
                this.OnPageChange(this._currentPage);
            }
        }

        // Clearing the handle tells SnapToPage that no snap is running.
        this.snapRoutine = null;
    }

    /// <summary>
    /// Jumps at once to _defaultStartPage when it is overridden, otherwise to page 0; OnEnable
    /// calls it by name through Invoke.
    /// </summary>
    public void FirstPage()
    {
        if (this._overrideDefaultStartPage)
        {
            this.InstantlySnapToPage(this._defaultStartPage);
        }
        else
        {
            this.InstantlySnapToPage(0);
        }
    }

    public void NextPage()
    {
        if (this._simpleNextAndPreviousPage)
        {
            if (this._inverseNextAndPreviousPage)
            {
                this.SnapToPage(this._currentPage - 1);
            }
            else
            {
                this.SnapToPage(this._currentPage + 1);
            }
        }
        else
        {
            // In negative numbering each next page is one lower: with 3 children, 0 goes to -1 and
            // -1 to -2. Nothing happens once the page is below -(children - 1).
            if (this._currentPage >= -1 * (this._previousNumChildren - 1))
            {
                this.SnapToPage(-1 * (Mathf.Abs(this._currentPage) + 1));
            }
        }
    }

    public void PreviousPage()
    {
        if (this._simpleNextAndPreviousPage)
        {
            if (this._inverseNextAndPreviousPage)
            {
                this.SnapToPage(this._currentPage + 1);
            }
            else
            {
                this.SnapToPage(this._currentPage - 1);
            }
        }
        else
        {
            // Moves one page back toward 0 in negative numbering, so -2 goes to -1.
            this.SnapToPage(-1 * (Mathf.Abs(this._currentPage) - 1));
        }
    }

    /// <summary>
    /// Jumps without animation, placing page p at x = -(p * pageWidth + pageWidth / 2), and resets
    /// drag state so LateUpdate does not snap again right away.
    /// </summary>
    public virtual void InstantlySnapToPage(int page, bool fireEvent = true, bool ignoreChildNumbers = false)
    {
        this._snapToPage = page;
        this._currentPage = page + 1;

        if (!this._hasFinishedInitialization)
        {
            // Before Start it only retries after one second through ReassertPageSnapAfterLoad,
            // which passes the saved page with default fireEvent and ignoreChildNumbers.
            base.Invoke("ReassertPageSnapAfterLoad", 1.0f);
            return;
        }

        if (this._isSnapping)
        {
            this.StopMovement();
            this._isSnapping = false;
        }

        this._isSnapping = true;

        int numChildren = this._previousNumChildren;
        // Unless ignoreChildNumbers is set, the page is clamped to plus or minus the child count,
        // so 5 children turn 8 into 5. _snapToPage and _currentPage keep the unclamped value.
        if (!ignoreChildNumbers && page > numChildren)
        {
            page = numChildren;
        }

        if (!ignoreChildNumbers && page < -numChildren)
        {
            page = -numChildren;
        }

        this._contentMovementSpeed = 0.0f;
        this._currentDistance = 0.0f;
        this._hasSnappedPosition = true;

        this.content.anchoredPosition = new Vector2(-(page * this.pageWidth + this.pageWidth * 0.5f), this.content.anchoredPosition.y);
        // Syncing the previous x keeps the jump from reading as speed in the next LateUpdate.
        this._previousContentPosition = this.content.anchoredPosition.x;

        this.StopMovement();
        this._isSnapping = false;

        // Reports _currentPage, which was set to page + 1, so InstantlySnapToPage(2) reports 3.
        if (fireEvent && this.OnPageChange != null)
        {
            if (this._absoluteValuePageChange)
            {
                this.OnPageChange(Mathf.Abs(this._currentPage));
            }
            else
            {
                this.OnPageChange(this._currentPage);
            }
        }
    }

    /// <summary>
    /// Raw signed page, such as -2 in negative numbering, unlike the absolute value OnPageChange
    /// may report.
    /// </summary>
    public int CurrentPage
    {
        get
        {
            return this._currentPage;
        }
    }

    /// <summary>
    /// Called by name through Invoke from InstantlySnapToPage.
    /// </summary>
    protected void ReassertPageSnapAfterLoad()
    {
        this.InstantlySnapToPage(this._snapToPage);
    }
}
