/*
 * Tracks whether a pointer is pressing this object and broadcasts the state to this object and its
 * children. Down sets PRESSED, and up and exit set NORMAL. Each assignment broadcasts, even when
 * the state has not changed. Receivers are found by the method name RaiseButtonPropertyChanged,
 * which ButtonStateBinding subclasses implement.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class ButtonStateUpdate : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler {

	public enum ButtonState {
		NORMAL,
		PRESSED,
	}

	private ButtonState _currentState;
	public ButtonState CurrentState {
		get{
			return _currentState;
		}
		set {
			_currentState = value;
			UpdateState (CurrentState);
		}
	}

	#region IPointerExitHandler implementation

	public void OnPointerExit (PointerEventData evd)
	{
		CurrentState = ButtonState.NORMAL;
	}

	#endregion

	#region IPointerDownHandler implementation

	public void OnPointerDown (PointerEventData evd)
	{
		CurrentState = ButtonState.PRESSED;
	}

	#endregion

	#region IPointerUpHandler implementation

	public void OnPointerUp (PointerEventData evd)
	{
		CurrentState = ButtonState.NORMAL;
	}

	#endregion


	public void UpdateState(ButtonState updatedState){
		gameObject.BroadcastMessage ("RaiseButtonPropertyChanged", updatedState);
	}
}
