/*
 * Base for components that react to states that ButtonStateUpdate broadcasts.
 */
using UnityEngine;

public abstract class ButtonStateBinding : MonoBehaviour {
	public abstract void RaiseButtonPropertyChanged (ButtonStateUpdate.ButtonState newState);
}
