/*
 * Controls the help drop-down: it starts hidden and toggles in and out with transitions. Each menu
 * action hides it before opening the tutorial board or a Helpshift FAQ screen.
 */
using UnityEngine;
using Dice.Client.Modules;
using System.Collections.Generic;
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using Dice.Client;

public class HelpDropDownViewModel : RentaFen.ViewModel
{

	#region Public Methods
	void Awake()
	{
		// Hidden on load, so the first toggle transitions it in.
		gameObject.SetActive(false);
	}
	
	public void ToggleHelpDropDown()
	{
		if(!gameObject.activeSelf)
		{
			Transition();
		}
		else 
		{
			TransitionOut();
		}
	}
	
	public void ViewTutorial()
	{
		gameObject.SetActive(false);

		// Once the tutorial scene's view model has loaded, it is shown and the tutorial flag is
		// set.
		CommonServiceFactory.GetService<SceneLoader>().LoadSceneForViewModel<TutorialGameboardViewModel> (delegate (TutorialGameboardViewModel gameboardView) {
			gameboardView.Show (false);
			NewUserExperienceManager.IsTutorial = true;
		});					
	}

	public void ViewScoreCombos()
	{
		gameObject.SetActive(false);

		Dictionary<string, object> config = new Dictionary<string, object>();
		Helpshift.HelpshiftSdk.getInstance().showSingleFAQ("262", config);
	}

	public void ViewHelpGuide()
	{
		gameObject.SetActive(false);

		Helpshift.HelpshiftSdk.getInstance().showFAQs();
	}
	
	public void HideHelp()
	{
		// Taps that arrive during a transition are ignored.
		if(!IsTransitioning)
		{
			TransitionOut();
		}
	}

	#endregion
}
