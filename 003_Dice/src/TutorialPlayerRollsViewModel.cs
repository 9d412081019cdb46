/*
 * A tutorial version of the player rolls popup. The tutorial can force the popup to stay shown,
 * and it toggles the tutorial message and roll popup flags through parameterless or boolean setter
 * methods. Forcing the popup on activates it and transitions it in if it is hidden.
 * TransitionPopupOut and the deferred hide close it according to the force flag.
 */
using System.Collections;
using UnityEngine;
using TorneVik.Common;

public class TutorialPlayerRollsViewModel : PlayerRollsViewModel
{
	public bool ForcePopupEnabled
	{
		get
		{
			return _forceEnabled;
		}
		set
		{
			_forceEnabled = value;

			RaisePropertyChanged("ForcePopupEnabled", ForcePopupEnabled);

			// Only enabling the flag on an inactive object brings the popup in; disabling it never
			// deactivates the object by itself.
			if (!gameObject.activeSelf && _forceEnabled)
			{
				gameObject.SetActive(true);
				base.Transition(null);
			}
		}
	}
	
	protected bool _displayTutorialMessage = false;
	public bool DisplayTutorialMessage
	{
		get { return _displayTutorialMessage; }
		protected set
		{
			_displayTutorialMessage = value;
			RaisePropertyChanged("DisplayTutorialMessage", DisplayTutorialMessage);
		}
	}

	protected bool _displayRollPopup = false;
	public bool DisplayRollPopup
	{
		get { return _displayRollPopup; }
		protected set
		{
			_displayRollPopup = value;
			RaisePropertyChanged("DisplayRollPopup", DisplayRollPopup);
		}
	}

	[SerializeField] protected float _delayToHideSeconds = 4f;

	protected bool _forceEnabled = false;

	public void SetForceDisplayPopupEnabled()
	{
		ForcePopupEnabled = true;
	}

	public void SetForceDisplayPopupDisabled()
	{
		ForcePopupEnabled = false;
	}

	public void SetForceDisplayPopup(bool isEnabled)
	{
		ForcePopupEnabled = isEnabled;
	}

	public void SetDisplayTutorialMessageEnabled()
	{
		DisplayTutorialMessage = true;
	}

	public void SetDisplayTutorialMessageDisabled()
	{
		DisplayTutorialMessage = false;
	}

	public void SetDisplayTutorialMessage(bool isEnabled)
	{
		DisplayTutorialMessage = isEnabled;
	}

	public void SetDisplayRollPopupEnabled()
	{
		DisplayRollPopup = true;
	}

	public void SetDisplayRollPopupDisabled()
	{
		DisplayRollPopup = false;
	}

	public void SetDisplayRollPopup(bool isEnabled)
	{
		DisplayRollPopup = isEnabled;
	}

	public void TransitionPopupOut()
	{
		// Does nothing unless the popup is forced; the flag is cleared before transitioning out.
		if (ForcePopupEnabled)
		{
			ForcePopupEnabled = false;
			base.TransitionOut(false);
		}
	}

	protected IEnumerator TransitionOutDeferredIfNotForced()
	{
		yield return new WaitForSeconds(_delayToHideSeconds);

		// If the popup is forced during the wait, it stays visible; with the default delay, the
		// hide happens 4 seconds after the coroutine starts.
		if (!ForcePopupEnabled)
		{
			TransitionOut(false);
		}
	}
}
