/*
 * Overlay shown after a Five of a Kind. Both its text and its automatic dismissal depend on
 * whether the parent game board reports this as the first one. KeepPlaying dismisses it, and
 * InfoButton opens a single Helpshift FAQ with empty metadata.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Dice.Client.Modules.Localization;
using Helpshift;
using TorneVik.Common;

using Dice.Client.Modules.Game;
using Opencoding.CommandHandlerSystem;
using RentaFen;


public class FiveOfKindOverlayViewModel : ViewModel {
	
	const ThemesDatabase.Themes theme = ThemesDatabase.Themes.Yahtzee;
	/// <summary>
	/// Public, so the delay can be set in the inspector. TransitionOutDeferred waits this long.
	/// </summary>
	public float delaySeconds = 5f;

	public FiveOfKindOverlayViewModel () {

	}

	public void KeepPlaying() {
		TransitionOut(false);
	}
	
	protected override void OnEnable() {
		base.OnEnable();
	}

	/// <summary>
	/// After delaySeconds, it transitions out only when there is no parent board or this is the
	/// first Five of a Kind. Otherwise the overlay stays until KeepPlaying.
	/// </summary>
	IEnumerator TransitionOutDeferred () {
		yield return new WaitForSeconds(delaySeconds);
		
		BaseGameBoardViewModel baseGameVM = GetComponentInParent<BaseGameBoardViewModel>();

		if (baseGameVM == null || baseGameVM.IsFirstFiveOfKind) {
			TransitionOut(false);
		} 
	}

	public void InfoButton () {
		Dictionary<string , object> metadata = new Dictionary<string, object>();		
		HelpshiftSdk.getInstance().showSingleFAQ("262", metadata);
	}

	public string KeepPlayingText {
		get {
			return LocalizationManager.GetString("KeepPlaying", "Keep Playing!", "Message shown on keep playing button after scoring an additinal 5 of a Kind.");
		}
	}

	public string FiveOfKindBonusText {
        get {
        
            // The board is looked up on every read, searching this object and its parents. With no
            // board found, the text is null.
            BaseGameBoardViewModel baseGameVM = GetComponentInParent<BaseGameBoardViewModel>();
			if (baseGameVM == null) {
				return null;
			}
            
            if (baseGameVM.IsFirstFiveOfKind) {
                return LocalizationManager.GetString("FirstFiveOfAKindText", "Great job! And remember, you can score multiple Five of a Kinds each game!", "Message shown on Bonus notification after a subsequent 5 of a Kind.");
            }

			return LocalizationManager.GetString("FiveOfKindBonusText", "Score this turn like you normally would and get 50 BONUS POINTS!", "Message shown on Bonus notification after a subsequent 5 of a Kind.");
		}
	}

}
