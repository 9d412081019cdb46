/*
 * Tints up to two Text labels with highlight colors while a pointer is pressed on this object, and
 * restores their starting colors on release or exit. Awake records each assigned label's current
 * color as the color to restore, replacing the field defaults. Down and up events are also passed
 * on to the parent hierarchy, so a parent handler still sees the press that this component takes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonColorSwap : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {

	[SerializeField]
	private Text _mainText;
	[SerializeField]
	private Text _secondaryText;

	private Color _mainTextColor = new Color(56,112,139,255);
	[SerializeField]
	private Color _mainTextColorHighlight = new Color(230,245,255,255);

	private Color _secondaryColor = new Color(56,112,139,160);
	[SerializeField]
	private Color _secondaryColorHighlight = new Color (230,245,255,255);

	private void Awake()
	{
		if (_mainText != null) {
			_mainTextColor = _mainText.color;
		}

		if (_secondaryText != null) {
			_secondaryColor = _secondaryText.color;
		}
	}

	#region IPointerExitHandler implementation

	/// <summary>
	/// Exit restores the colors but, unlike down and up, is not passed on to the parent.
	/// </summary>
	public void OnPointerExit (PointerEventData evd)
	{
		if (_mainText != null) {
			_mainText.color = _mainTextColor;
		}
		if (_secondaryText != null) {
			_secondaryText.color = _secondaryColor;
		}
	}

	#endregion

	#region IPointerDownHandler implementation
	public void OnPointerDown(PointerEventData evd)
	{
		if (_mainText != null)
		{
			_mainText.color = _mainTextColorHighlight;
		}
		
		if(_secondaryText != null)
		{
			_secondaryText.color = _secondaryColorHighlight;
		}

		// Forwarding starts at the parent because ExecuteHierarchy on this object would find this
		// same handler first and call it again without end.
		var Item = transform.parent;
		ExecuteEvents.ExecuteHierarchy(Item.gameObject, evd, ExecuteEvents.pointerDownHandler);
	}
	#endregion

	#region IPointerUpHandler implementation

	public void OnPointerUp(PointerEventData evd)
	{	
		if (_mainText != null)
		{
			_mainText.color = _mainTextColor;
		}
		
		if(_secondaryText != null)
		{
			_secondaryText.color = _secondaryColor;
		}

		var Item = transform.parent;
		ExecuteEvents.ExecuteHierarchy(Item.gameObject, evd, ExecuteEvents.pointerUpHandler);
	}

	#endregion
}
