/*
 * Binds an enumerable value to a stack of prefab instances, one per item. The last sibling is the
 * front, draggable element, and sibling 0 is a hidden element that fades in as PushElementAmount
 * rises from 0 to 1. ReceiveValue rebuilds the stack from a fresh enumerator, and Pop reveals the
 * hidden element, pulls the next item and destroys the front one. Layout restacks the children
 * downward by _elementOffset, and AllowLayout(false) freezes pushing, layout and dragging.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using RentaFen;

public class FadeStack : PropertyBinding {
	[SerializeField] private GameObject _newElementPrefab;
	[SerializeField] private float _elementOffset;
	[SerializeField] private RectTransform _dragContainer;
	[SerializeField] private int _stackSize;
	
	private float _pushElementAmount;
	[SerializeField] private Vector2 _newElementPositionOffset;
	
	[SerializeField] private bool _shrinkChildrenViews;
	
	private RectTransform _newElement;
	private IEnumerator _values;
	
	private HashSet<GameObject> _instantiatedElements = new HashSet<GameObject>();
	private bool _allowInternalLayout = true;
	private bool _preventAllEdits;
	
	private Vector2 _latestDragPos;
	
	private bool _hasValuesRemaining;
	
	private bool _hasReceivedData;
	
	/// <summary>
	/// Logs at most one setup error, for the first missing setting in the order prefab, offset,
	/// stack size.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		if (_newElementPrefab == null)
			Debug.LogError("FadeStack must have a new element prefab", this);
		else if (_elementOffset == 0)
			Debug.LogError("Element offset must be specified for FadeStack", this);
		else if (_stackSize == 0)
			Debug.LogError("Stack size must be specified for FadeStack", this);
	}
	
	/// <summary>
	/// Example: with _stackSize 3 and five items, items 1 to 3 are made opaque and item 4
	/// transparent at sibling 0, and item 5 waits in the enumerator. Item 1 ends up as the last
	/// sibling, the front. With only two items, the third call returns the existing sibling 0 and
	/// _newElement is a visible item. A null or non-enumerable value only clears HasValuesRemaining
	/// and leaves the current stack in place.
	/// </summary>
	protected override void ReceiveValue(object val)
	{
		if (val != null
		    && val is System.Collections.IEnumerable)
		{
			HasValuesRemaining = true;
			_values = ((System.Collections.IEnumerable)val).GetEnumerator();
			
			//this should only run on 2nd time through
			if (_hasReceivedData)
			{
				foreach (var oldItem in _instantiatedElements)
					DestroyImmediate(oldItem);
				_instantiatedElements.Clear();
			}
			else
			{
				_hasReceivedData = true;
			}
			
			for (int i = 0; i < _stackSize; i++)
			{
				InstantiateElementOrGetLast(1f);
			}
			_newElement = InstantiateElementOrGetLast(0f);
			
			Layout();
		}
		else
		{
			HasValuesRemaining = false;
		}
	}

	/// <summary>
	/// Once the enumerator is empty, the fetch returns sibling 0. With one child left, that is the
	/// same object that is destroyed, and Unity's overloaded null check then reports _newElement as
	/// null, which ends the stack.
	/// </summary>
	public void Pop()
	{
		if (_newElement != null)
		{
			CanvasGroup cg = _newElement.GetComponent<CanvasGroup>();
			if (cg != null)
				cg.alpha = 1.0f;
			
			_pushElementAmount = 0f;
			
			_newElement = InstantiateElementOrGetLast(0f);
			DestroyImmediate(transform.GetChild(transform.childCount - 1).gameObject);
		}
		
		if (_newElement == null)
			HasValuesRemaining = false;
		
		Layout();
	}
	
	//need this 'callback' for gentle layout if user drags and won't release
	public void FloatFrameBackToFront()
	{
		if (_preventAllEdits)
			return;
		
		_pushElementAmount = 0f;
		StartCoroutine(FloatRoutine());
	}
	
	/// <summary>
	/// While this runs, _allowInternalLayout is false. That blocks a second float, stops Layout
	/// from moving children or overwriting _latestDragPos, and disables every Drag.
	/// </summary>
	IEnumerator FloatRoutine()
	{
		if (!_allowInternalLayout)
			yield break;
		
		_allowInternalLayout = false;
		
		RectTransform dragMe = transform.GetChild(transform.childCount - 1).GetComponent<RectTransform>();
		
		Vector2 start = _latestDragPos;
		Vector2 end = _newElementPositionOffset + Vector2.down * _elementOffset * transform.childCount;
		
		float time = 0.0f;
		float MaxTime = 0.1f;
		
		while((time += Time.deltaTime) < MaxTime)
		{
			// The square root makes the move fast at first and slow at the end, over 0.1 seconds.
			dragMe.anchoredPosition = Vector2.Lerp(start, end, Mathf.Sqrt(time / MaxTime));
			yield return null;
		}
		dragMe.anchoredPosition = _newElementPositionOffset;
		
		_allowInternalLayout = true;
		Layout();
	}
	
	public float PushElementAmount {
		get {
			return _pushElementAmount;
		}
		// The hidden element's alpha only follows the push when there are more children than
		// _stackSize, that is, when a hidden element beyond the visible ones exists.
		set {
			if (_preventAllEdits)
				return;
			
			_pushElementAmount = Mathf.Clamp(value, 0f, 1f);
			
			if (_newElement != null
			    && transform.childCount > _stackSize)
			{
				CanvasGroup cg = _newElement.GetComponent<CanvasGroup>();
				if (cg != null)
					cg.alpha = _pushElementAmount;
			}
			
			Layout();
		}
	}
	
	public ViewModel Current
	{
		get {
			return transform.childCount > 0 ? transform.GetChild(transform.childCount - 1).GetComponent<ViewModel>() : null;
		}
	}
	
	/// <summary>
	/// Child 0 keeps its position, and each later child goes _elementOffset below the previous one.
	/// Children being dragged are skipped.
	/// </summary>
	void Layout()
	{
		if (_preventAllEdits)
			return;
		
		int childCount = transform.childCount;
		
		if (childCount > 0
		    && _allowInternalLayout)
		{
			_latestDragPos = transform.GetChild(childCount - 1).GetComponent<RectTransform>().anchoredPosition;
		}
		
		for (int i = 1; i < childCount; i++ )
		{
			Drag drag = transform.GetChild(i).GetComponent<Drag>();
			
			if (_allowInternalLayout
			    && (drag == null
			    || drag.IsDragging == false))
			{
				transform.GetChild(i).GetComponent<RectTransform>().anchoredPosition = transform.GetChild(i - 1).GetComponent<RectTransform>().anchoredPosition + Vector2.down * _elementOffset;
			}
		}
		
		for (int i = 0; i < childCount; i++)
		{
			Drag d = transform.GetChild(i).GetComponent<Drag>();
			if (d != null)
			{
				// Only the front child can be dragged, and none can while a float animation runs.
				d.enabled = _allowInternalLayout && i == childCount - 1;
			}
		}
	}

	/// <summary>
	/// Adds the next item at sibling 0, behind all others. When the items run out, it returns the
	/// current sibling 0 instead, or null if the stack is empty.
	/// </summary>
	RectTransform InstantiateElementOrGetLast(float initialAlpha)
	{
		RectTransform rt = null;
		
		if (_values.MoveNext())
		{
			GameObject g = Instantiate(_newElementPrefab) as GameObject;
			_instantiatedElements.Add(g);
			
			g.transform.SetParent(transform, false);
			
			rt = g.GetComponent<RectTransform>();
			
			rt.anchoredPosition = _newElementPositionOffset;
			
			g.transform.SetSiblingIndex(0);
			CanvasGroup cg = g.GetComponent<CanvasGroup>();
			if (cg != null)
				cg.alpha = initialAlpha;
			
			Drag drag = g.GetComponent<Drag>();
			if (drag != null)
			{
				drag.DragContainer = _dragContainer;
			}
			
			ViewModel vm = g.GetComponent<ViewModel>();
			if (vm != null)
			{
				vm.SetData(_values.Current);
			}
		}
		if (rt == null)
		{
			if (transform.childCount > 0)
			{
				rt = transform.GetChild(0).gameObject.GetComponent<RectTransform>();
			}
			else
			{
				//there is no item in the stack and we don't have any more in the values
				HasValuesRemaining = false;
			}
		}
		
		return rt;
	}
	
	public bool HasValuesRemaining  {
		get {
			return _hasValuesRemaining;
		}
		private set {
			_hasValuesRemaining = value;
		}
	}
	
	public bool HasReceivedData {
		get {
			return _hasReceivedData;
		}
	}
	
	/// <summary>
	/// Passing true only clears the freeze; the front Drag stays disabled until the next Layout
	/// re-enables it.
	/// </summary>
	public void AllowLayout(bool allow)
	{
		_preventAllEdits = !allow;
		
		if (!allow)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				Drag drag = transform.GetChild(i).GetComponent<Drag>();
				if (drag != null)
				{
					drag.enabled = false;
				}
			}
		}
	}
}
