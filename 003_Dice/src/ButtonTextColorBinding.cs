/*
 * Sets this object's Text to a highlight color while the button is pressed, and back to the color
 * recorded at Start when it returns to normal. With no Text, state changes are ignored.
 */
using UnityEngine;
using UnityEngine.UI;


public class ButtonTextColorBinding : ButtonStateBinding {

	private Text _text;
	private Color _mainTextColor;
	[SerializeField]
	private Color _mainTextColorHighlight = new Color(230,245,255,255);


	void Start () {
		_text = GetComponent<Text> ();
		if (_text != null) {
			_mainTextColor = _text.color;
		}
	}
	public override void RaiseButtonPropertyChanged(ButtonStateUpdate.ButtonState newState){

		if (newState == ButtonStateUpdate.ButtonState.NORMAL && _text != null) {
			_text.color = _mainTextColor;
		} else if (newState == ButtonStateUpdate.ButtonState.PRESSED && _text != null) {
			_text.color = _mainTextColorHighlight;
		}
	}
}
