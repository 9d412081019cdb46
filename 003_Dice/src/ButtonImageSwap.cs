/*
 * Swaps an Image's sprite to a highlight while a pointer is pressed, and back to the main sprite
 * on release or exit. The sprites come only from SetTextures, and until both are non-null, pointer
 * events leave the image as it is.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonImageSwap : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler  {

	[SerializeField]
	private Image _image;

	private Sprite _mainSprite;
	private Sprite _highlightSprite;
	
	/// <summary>
	/// Must be called before pointer events have any effect; passing null for either sprite turns
	/// swapping off again.
	/// </summary>
	public void SetTextures(Sprite mainTex, Sprite highlightTex){
		_mainSprite = mainTex;
		_highlightSprite = highlightTex;
	}
	
	
	
	#region IPointerExitHandler implementation
	
	public void OnPointerExit (PointerEventData evd)
	{
		if (_mainSprite != null && _highlightSprite != null) {
			_image.sprite = _mainSprite;
		}
	}
	
	#endregion
	
	#region IPointerDownHandler implementation
	public void OnPointerDown(PointerEventData evd)
	{
		if (_mainSprite != null && _highlightSprite != null) {
			_image.sprite = _highlightSprite;
		}
	}
	#endregion
	
	#region IPointerUpHandler implementation

	public void OnPointerUp(PointerEventData evd)
	{
		if (_mainSprite != null && _highlightSprite != null) {
			_image.sprite = _mainSprite;
		}
	}
	
	#endregion
}
