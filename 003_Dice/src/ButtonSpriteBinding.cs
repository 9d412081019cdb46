/*
 * Shows the serialized Highlighted sprite on this object's Image while the button is pressed, and
 * brings back the sprite the Image had at Start when it returns to normal.
 */
using UnityEngine;
using UnityEngine.UI;


public class ButtonSpriteBinding : ButtonStateBinding {

	private Image _image;
	private Sprite Normal;
	[SerializeField]
	private Sprite Highlighted;

	private void Start(){
		_image = GetComponent<Image> ();
		if (_image != null) {
			Normal = _image.sprite;
		}
	}
	public override void RaiseButtonPropertyChanged(ButtonStateUpdate.ButtonState newState){

		// With no Image or no recorded sprite, the state change is ignored.
		if (newState == ButtonStateUpdate.ButtonState.NORMAL && _image != null && Normal != null) {
			_image.sprite = Normal;
		} else if (newState == ButtonStateUpdate.ButtonState.PRESSED && _image != null && Highlighted != null) {
			_image.sprite = Highlighted;
		}
	}
}
