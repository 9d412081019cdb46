/*
 * Keeps a row of page indicators in step with the HorizontalPageSnapScrollRect on the same object.
 * Each frame, Update counts the active children of the scroll content. When that count differs
 * from the cached one, UpdateNumChildren destroys every indicator, builds one per active page and
 * calls SetPage with CurrentPage. The scroll rect's OnPageChange event calls SetPage directly, so
 * the highlight moves without a rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(HorizontalPageSnapScrollRect))]
public class HorizontalPageIndicatorController : MonoBehaviour {
	[TooltipAttribute("Where the Page Indicator Prefabs will be spawned")]
	[SerializeField] private RectTransform _pageIndicatorParent;
	[TooltipAttribute("The prefab that will be spawned to represent a page and be a child of the Page Indicator Parent when instantiated")]
	[SerializeField] private HorizontalPageIndicator _pageIndicatorPrefab;
    [SerializeField] private int pageIndicatorOffset = 1;
    [SerializeField] private bool inverse = false;

	private HorizontalPageSnapScrollRect _pageSnapScrollRect;

	private int _previousNumChildren;

	private List<HorizontalPageIndicator> _activeIndicators;

	private void Start()
	{
		_pageSnapScrollRect = GetComponent<HorizontalPageSnapScrollRect>();
		// Removing the handler before adding it keeps SetPage subscribed only once.
		_pageSnapScrollRect.OnPageChange -= SetPage;
		_pageSnapScrollRect.OnPageChange += SetPage;
		
		_activeIndicators = new List<HorizontalPageIndicator>();
	}
	//check for change in # of pages from the scroll rect
	private void Update()
	{
		int numChildren = 0;
		for(int i = 0; i < _pageSnapScrollRect.content.childCount; i++)
		{
			if(_pageSnapScrollRect.content.GetChild(i).gameObject.activeInHierarchy)
				numChildren++;
		}
		
		
		if (numChildren != _previousNumChildren)
		{
			_previousNumChildren = 0;
			UpdateNumChildren();
		}
	}

    private void OnEnable()
    {
        // Zeroing the cache forces a rebuild on the next Update whenever any page is active.
        _previousNumChildren = 0;
    }

	//Refreshes the page count by removing any old page indicators and replacing them with new ones
	private void UpdateNumChildren()
	{
		// The cache restarts at zero and is counted back up as each indicator is built.
		_previousNumChildren = 0;
		
		//destroy old indicators
		if(_activeIndicators == null)
			_activeIndicators = new List<HorizontalPageIndicator>();
		for (int i = 0; i < _activeIndicators.Count; i++)
		{
			Destroy(_activeIndicators[i].gameObject);
		}
		_activeIndicators.Clear();
		
		if (_pageIndicatorPrefab != null)
		{
			// With one page or none, no indicators are made, and the cache takes the content's raw
			// child count.
			if(_pageSnapScrollRect.content.childCount > 1)
			{
				for (int i = 0; i < _pageSnapScrollRect.content.childCount; i++)
				{
					if(_pageSnapScrollRect.content.GetChild(i).gameObject.activeInHierarchy)
					{
						_previousNumChildren++;
						
						GameObject g = Instantiate(_pageIndicatorPrefab.gameObject) as GameObject;
						g.transform.SetParent(_pageIndicatorParent, false);
						g.transform.localPosition = Vector3.zero;
						g.transform.localRotation = Quaternion.identity;
						g.transform.localScale = Vector3.one;
						
						HorizontalPageIndicator hpi = g.GetComponent<HorizontalPageIndicator>();
						if (i == Mathf.Abs(_pageSnapScrollRect.CurrentPage) + pageIndicatorOffset)
						{
							hpi.IsPageActive = true;
						}
						
						if (hpi != null)
						{
							_activeIndicators.Add(hpi);
						}
					}
				}
			}
			else
			{
				_previousNumChildren = _pageSnapScrollRect.content.childCount;
			}
			// This overrides the highlight set in the loop, so the final state follows SetPage's
			// rule, including inverse.
			SetPage(_pageSnapScrollRect.CurrentPage);
		}
	}

	/// <summary>
	/// Indicator i is lit when page equals i plus pageIndicatorOffset. With the offset at 1, page 1
	/// lights the first indicator. With inverse set, counting starts from the right: with four
	/// indicators, page 1 lights the last one.
	/// </summary>
	private void SetPage(int page)
	{

		//enable the current page
		if (_activeIndicators != null)
		{
			for (int i = 0; i < _activeIndicators.Count; i++)
			{
				if(inverse) {
					if(page == i + pageIndicatorOffset) {
						_activeIndicators [_activeIndicators.Count-1-i].IsPageActive = true;
					} else {
						_activeIndicators [_activeIndicators.Count-1-i].IsPageActive = false;
					}
				} else {
					_activeIndicators [i].IsPageActive = page == i + pageIndicatorOffset;
				}
			}
		}
	}
}
