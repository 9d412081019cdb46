/*
 * Turns a UI cell into a horizontal swipe between defaultX and slideX, while vertical drags go on
 * to the enclosing ScrollRect. The first drag event of a gesture sets the direction, and that
 * direction holds until the drag ends. Horizontal moves shift the anchored x within the two
 * bounds. On release a coroutine eases the cell to whichever end is nearer. While the cell sits
 * away from defaultX, it listens to the scroll rect's value changes and eases back when the list
 * scrolls for some other reason. A bound bool value switches the component on or off.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HorizontalElementDrag : RentaFen.PropertyBinding, IDragHandler, IEndDragHandler, IBeginDragHandler {

	public RectTransform toScroll;

	/// <summary>
	/// slideX is passed to Mathf.Clamp as the lower bound and defaultX as the upper, so slideX is
	/// expected to be the smaller value.
	/// </summary>
	public float slideX;
	public float defaultX;
	public bool resetOnEnable;

	Coroutine _dragReturn;
	ScrollRect _scrollRect;

	private enum ScrollMode {
		None,
		Vertical,
		Hor
	};
	/// <summary>
	/// Set on the first OnDrag of a gesture and cleared in OnEndDrag, so one gesture never switches
	/// between scrolling and sliding.
	/// </summary>
	private ScrollMode _scrollMode  = ScrollMode.None;

	protected bool _lockScroll = false;
	/// <summary>
	/// Records whether ScrollMoved is registered, so the listener is added at most once and removed
	/// only when it was added.
	/// </summary>
	bool _isSubscribedToScrollRect;

	protected override void ReceiveValue(object val) {
		if (val is bool) {
			enabled = (bool)val;
		}
	}

	protected override void Start() {
		// Without a propertyName the base binding is skipped; Bind also returns null in that case.
		if( !string.IsNullOrEmpty ( propertyName ) ) {
			base.Start ();
		}
		_scrollRect = gameObject.GetComponentInParent<ScrollRect>();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (_isSubscribedToScrollRect) {
			_scrollRect.onValueChanged.RemoveListener(ScrollMoved);
		}
	}

	#region IBeginDragHandler implementation
	public void OnBeginDrag (PointerEventData eventData)
	{
		if( _scrollRect ) {
			_scrollRect.OnBeginDrag( eventData );
		}
	}
	#endregion

	#region IDragHandler implementation
	public void OnDrag(PointerEventData eventData) {
		if (_scrollMode == ScrollMode.None) {
			// The normalized delta's x tells the direction. For delta (3,4), |x| is 0.6, which is
			// below 0.75, so the gesture is vertical. For (4,3), |x| is 0.8, so it is horizontal.
			// Roughly, movement steeper than about 41 degrees from horizontal counts as vertical.
			bool verticalMove = Mathf.Abs(eventData.delta.normalized.x) < .75f;
			_scrollMode = verticalMove ? ScrollMode.Vertical : ScrollMode.Hor;
			// A vertical scroll that begins while the cell is slid open eases the cell back to
			// defaultX.
			if (_scrollMode == ScrollMode.Vertical && IsDragged) {
				if (_dragReturn != null) {
					StopCoroutine(_dragReturn);
				}
				_dragReturn = StartCoroutine(DragReturnRoutine(defaultX));
			}
		}
		if( _scrollMode == ScrollMode.Vertical && _scrollRect) {
			eventData.delta = Vector2.zero;
			_scrollRect.OnDrag( eventData );
		}
		else if (_scrollMode == ScrollMode.Hor) {
			// Adds the frame's x delta and clamps the result. With slideX -100 and defaultX 0, x
			// -20 plus delta -50 gives -70, and a further -50 stops at -100.
			toScroll.anchoredPosition = new Vector2(Mathf.Clamp(toScroll.anchoredPosition.x + eventData.delta.x, slideX, defaultX),
														toScroll.anchoredPosition.y);
			// A manual horizontal move cancels any easing in progress, so the two do not fight
			// over the position.
			if(_dragReturn != null) {
				StopCoroutine(_dragReturn);
				_dragReturn = null;
			}
		}

		UpdateScrollRectMonitor();
	}
	#endregion

	#region IEndDragHandler implementation
	public void OnEndDrag(PointerEventData eventData) {
		// Snaps to the nearer end before _scrollMode is cleared below.
		ReturnCellToDefault();
		if( _scrollRect ) {
			_scrollRect.OnEndDrag( eventData );
		}
		_scrollMode = ScrollMode.None;
	}
	#endregion

	public bool IsDragged {
		get { return !IsAtPos(defaultX); }
	}

	public bool IsAtPos(float pos) {
		// Positions within 0.1 units count as arrived; this tolerance also ends DragReturnRoutine.
		return (Mathf.Abs(toScroll.anchoredPosition.x - pos) < .1f);
	}

	IEnumerator DragReturnRoutine(float goalX) {
		var goalPos = new Vector2(goalX, toScroll.anchoredPosition.y);
		while (!IsAtPos(goalX)) {
			yield return null;
			// Exponential easing. At 60 fps the factor is about 0.067, so each frame closes about
			// 6.7% of the remaining gap until it is within 0.1. The y value is captured once at
			// the start.
			toScroll.anchoredPosition = Vector2.Lerp(toScroll.anchoredPosition, goalPos, Time.deltaTime * 4);
		}
		// Once the cell is back at defaultX, this drops the scroll listener.
		UpdateScrollRectMonitor();
	}

	void UpdateScrollRectMonitor() {
		// Listens to scroll changes only while the cell is away from defaultX.
		if (IsDragged && _scrollRect && !_isSubscribedToScrollRect) {
			_scrollRect.onValueChanged.AddListener(ScrollMoved);
			_isSubscribedToScrollRect = true;
		}
		else if (!IsDragged && _isSubscribedToScrollRect) {
			_scrollRect.onValueChanged.RemoveListener(ScrollMoved);
			_isSubscribedToScrollRect = false;
		}
	}

	// Update dragging when the scrollrect is scrolled.
	void ScrollMoved(Vector2 newPos) {
		// _lockScroll lets derived classes suppress the automatic return.
		if (!gameObject.activeInHierarchy || _lockScroll) {
			return;
		}
		// Reacts only when this cell is not being dragged itself, so scrolling caused by other
		// input closes the slid cell.
		if (_scrollMode == ScrollMode.None && IsDragged) {
			if (_dragReturn != null) {
				StopCoroutine(_dragReturn);
			}
			_dragReturn = StartCoroutine(DragReturnRoutine(defaultX));
		}
	}

	public override RentaFen.ViewModel Bind(bool seekOnly = false) {
		if(string.IsNullOrEmpty (propertyName) ) {
			return null;
		}
		return base.Bind( seekOnly );
	}

	/// <summary>
	/// true eases to defaultX and false to slideX. Nothing starts on an inactive object or when the
	/// cell is already at the goal.
	/// </summary>
	protected void SetDragged(bool setToStart) {
		float goalX = slideX;
		if (setToStart) {
			// if move is to start, lerp to default location
			goalX = defaultX;
		}
		if (_dragReturn != null) {
			StopCoroutine(_dragReturn);
		}
		if (gameObject.activeInHierarchy && !IsAtPos(goalX)) {
			_dragReturn = StartCoroutine(DragReturnRoutine(goalX));
		}
	}

	protected void ReturnCellToDefault() {
		// With slideX -100 and defaultX 0, x -60 is 40 from slideX and 60 from defaultX, so the
		// goal is slideX. An exact tie goes to defaultX.
		float goalX = Mathf.Abs(toScroll.anchoredPosition.x - slideX) < Mathf.Abs(toScroll.anchoredPosition.x - defaultX) ?
			slideX : defaultX; // if closer to slideX, return to slideX, else defaultX
		if (!IsAtPos(goalX)) {
			if (_dragReturn != null) {
				StopCoroutine(_dragReturn);
			}
			_dragReturn = StartCoroutine(DragReturnRoutine(goalX));
		}
	}

	protected virtual void OnEnable() {
		if (resetOnEnable) {
			// Despite the field's name, this eases to whichever end is nearer, not necessarily to
			// defaultX.
			ReturnCellToDefault();
		}
	}
}
