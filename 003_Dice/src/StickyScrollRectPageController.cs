/*
 * Builds one page indicator for each active content child of the scroll rect that carries a
 * ScrollStickyElement, and highlights the indicator of the page the scroll rect last stuck on.
 * Each frame, Update rebuilds the page list with that same filter, and when the page count differs
 * from the last build, UpdateNumChildren destroys and respawns the indicators. The scroll rect's
 * onStickyReached event calls SetPage, which records the page index and raises a flag. Update
 * applies that flag on the next frame, so only the indicator at the matching index is active.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(StickyScrollRect))]
public class StickyScrollRectPageController : MonoBehaviour {

    [Tooltip("Where the Page Indicator Prefabs will be spawned"), SerializeField]
    RectTransform _pageIndicatorParent;

    [Tooltip("The prefab that will be spawned to represent a page and be a child of the Page Indicator Parent when instantiated"), SerializeField]
    HorizontalPageIndicator _pageIndicatorPrefab;

    StickyScrollRect _stickySnapScrollRect;
    ScrollStickyElement _currentPageElement;
    List<ScrollStickyElement> _pages = new List<ScrollStickyElement>();
    int _currentPageNumber;
    int _previousNumChildren;
    bool _pageChanged = false;

    List<HorizontalPageIndicator> _activeIndicators;

    void Start()
    {
        _stickySnapScrollRect = GetComponent<StickyScrollRect>();
        // Removing the listener before adding it keeps SetPage from being registered twice on the
        // same event.
        _stickySnapScrollRect.onStickyReached.RemoveListener(SetPage);
        _stickySnapScrollRect.onStickyReached.AddListener(SetPage);
        _activeIndicators = new List<HorizontalPageIndicator>();
    }

    void Update()
    {
        // Indicator states are applied here, one frame after SetPage, rather than inside the event
        // callback.
        if(_pageChanged)
        {
            for (int i = 0; i < _activeIndicators.Count; i++)
                _activeIndicators[i].IsPageActive = _currentPageNumber == i ? true : false;
            
            _pageChanged = false;
        }
        int childCount = 0;

        // _pages is rebuilt from scratch every frame, so its order follows the content's child
        // order and matches the order in which indicators are spawned.
        _pages.Clear();
        // Until a sticky event arrives, the first content child is treated as the current page.
        if(_currentPageElement == null && _stickySnapScrollRect.content.childCount > 0)
            _currentPageElement = _stickySnapScrollRect.content.GetChild(0).GetComponent<ScrollStickyElement>();
        for (int i = 0; i < _stickySnapScrollRect.content.childCount; i++)
        {
            if (_stickySnapScrollRect.content.GetChild(i).gameObject.activeInHierarchy)
            {
                ScrollStickyElement component = _stickySnapScrollRect.content.GetChild(i).GetComponent<ScrollStickyElement>();
                if(component != null)
                {
                    _pages.Add(_stickySnapScrollRect.content.GetChild(i).GetComponent<ScrollStickyElement>());
                    childCount++;
                }
            }
        }

        // A change in the number of qualifying pages, for example a page being activated or
        // deactivated, triggers a full rebuild of the indicators.
        if(childCount != _previousNumChildren)
        {     
            _previousNumChildren = 0;
            UpdateNumChildren();
        }
    }

    void OnEnable()
    {
        // Resetting the count on enable makes the next Update see a difference whenever at least
        // one page exists, which forces the indicators to be rebuilt.
        _previousNumChildren = 0;
    }

    void UpdateNumChildren()
    {
        _previousNumChildren = 0;
        if (_activeIndicators == null)
            _activeIndicators = new List<HorizontalPageIndicator>();

        // Old indicators are destroyed before new ones are spawned, so stale indicators don't pile
        // up under the parent.
        for (int i = 0; i < _activeIndicators.Count; i++)
            Destroy(_activeIndicators[i].gameObject);

        _activeIndicators.Clear();

        if (_pageIndicatorPrefab != null)
        {
            // With one content child or none, no indicators are spawned, and the count is set to
            // the raw child count instead.
            if (_stickySnapScrollRect.content.childCount > 1)
            {
                for (int i = 0; i < _stickySnapScrollRect.content.childCount; i++)
                {
                    if (!_stickySnapScrollRect.content.GetChild(i).gameObject.activeInHierarchy || _stickySnapScrollRect.content.GetChild(i).GetComponent<ScrollStickyElement>() == null)
                        continue;

                    // This count uses the same filter as Update's page count, so after a rebuild
                    // the two agree.
                    _previousNumChildren++;
                    var go = GameObject.Instantiate(_pageIndicatorPrefab.gameObject);
                    go.transform.SetParent(_pageIndicatorParent, false);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;
                    var indicator = go.GetComponent<HorizontalPageIndicator>();
                    if (i == Mathf.Abs(_currentPageNumber))
                        indicator.IsPageActive = true;

                    if(indicator != null)
                        _activeIndicators.Add(indicator);
                }
            }
            else
            {
                _previousNumChildren = _stickySnapScrollRect.content.childCount;
            }
            // Calling SetPage again with the stored element raises the flag, so the next Update
            // reapplies the active states to the fresh indicators.
            SetPage(_currentPageElement, _currentPageElement);
        }
    }

    /// <summary>
    /// Looks up current in this frame's page list by reference; if it isn't found, the page number
    /// and the flag stay unchanged, and the previous argument is not used.
    /// </summary>
    void SetPage(ScrollStickyElement previous, ScrollStickyElement current)
    {
        if (_activeIndicators != null)
        {
            for (int i = 0; i < _pages.Count; i++)
            {
                if(current == _pages[i])
                {
                    _currentPageNumber = i;
                    _currentPageElement = current;
                    _pageChanged = true;
                    break;
                }
            }
        }
    }
}
