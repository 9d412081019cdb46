/*
 * Forwards the begin-drag, drag, end-drag and scroll events raised by the attached
 * HorizontalPageSnapScrollRect to a second ScrollRect, so the target also receives them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(HorizontalPageSnapScrollRect))]
public class ScrollRectInputRouter : MonoBehaviour 
{
	private HorizontalPageSnapScrollRect _sourceScrollRect;

	[SerializeField]
	private ScrollRect _targetScrollRect;
	
	private void Start()
	{
		_sourceScrollRect = this.gameObject.GetComponent<HorizontalPageSnapScrollRect>();

		if (_sourceScrollRect != null)
		{
			_sourceScrollRect.OnBeginDragEvent += delegate(PointerEventData eventData) {
				// The target is checked on every event, so it can be assigned or cleared after
				// Start; the handlers are never removed.
				if (_targetScrollRect != null)
				{
					_targetScrollRect.OnBeginDrag(eventData);
				}
			};
			
			_sourceScrollRect.OnDragEvent += delegate(PointerEventData eventData) {
				if (_targetScrollRect != null)
				{
					_targetScrollRect.OnDrag(eventData);
				}
			};

			_sourceScrollRect.OnEndDragEvent += delegate(PointerEventData eventData) {
				if (_targetScrollRect != null)
				{
					_targetScrollRect.OnEndDrag(eventData);
				}
			};

			_sourceScrollRect.OnScrollEvent += delegate(PointerEventData eventData) {
				if (_targetScrollRect != null)
				{
					_targetScrollRect.OnScroll(eventData);
				}
			};
		}
	}
}
