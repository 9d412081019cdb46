/*
 * Controls the tree climb play button. It starts a game through the tree climb manager, shows a
 * free or paid label, and decides whether the button is enabled. Manager property changes arrive
 * through one subscription made in Start and are turned into notifications for the affected
 * bindings. Enabling combines three conditions: a short cooldown after a start attempt, the
 * lobby's climbing state, and the grace period.
 */
using UnityEngine;
using System.Collections;
using RentaFen;
using Dice.Client.Modules.Localization;

public class TreeClimbEnterGameButtonViewModel : ViewModel {
    #region Variables
    TreeClimbManager _tcManager;
    #endregion //Variables

    #region Lifecycle
    protected override void Start ()
    {
        base.Start();
        _tcManager = TorneVik.Common.CommonServiceFactory.GetService<TreeClimbManager>();
        SetListeners ();
    }
    #endregion //Lifecycle

    #region Listeners
    private void SetListeners(){
        // FreeplayTime and CurrentTreeClimbUpdate both refresh the label, because
        // EnterGameButtonText depends on free-game availability and cost.
        _tcManager.OnPropertyChanged += (string propertyName) => {
            switch(propertyName){
            case "FreeplayTime":
                RaisePropertyChanged("FreeplayTime", FreeplayTime);
                RaisePropertyChanged("EnterGameButtonText", EnterGameButtonText);
                break;
            case "TreeClimbComplete":
                RaisePropertyChanged("IsTreeClimbComplete", IsTreeClimbComplete);
                break;
            case "CurrentTreeClimbUpdate":
                RaisePropertyChanged("EnterGameButtonText", EnterGameButtonText);               
                break;
            case "TreeClimbBeginClimbing":
                // The begin and end climbing events only toggle LobbyIsClimbing, and the button
                // reports disabled between them.
                LobbyIsClimbing = true;
                RaisePropertyChanged("EnablePlayButton", EnablePlayButton);
				break;
			case "TreeClimbEndClimbing":
				LobbyIsClimbing = false;
                RaisePropertyChanged("EnablePlayButton", EnablePlayButton);
				break;
			}
		};
	}

    protected override void OnEnable(){
        base.OnEnable();
        // Resets the cooldown flag. Unity calls OnEnable before Start, so on the first enable
        // _tcManager is still null. IsInGracePeriod then evaluates true, and the button reports
        // disabled.
        CanEnterGame = true;
        RaisePropertyChanged("EnablePlayButton", EnablePlayButton);
    }
    #endregion //Listeners

    #region Accessors
    public void AttemptEnterGame(){
        // The game start is requested before the availability check, so the check reads the
        // manager's state after StartTreeClimbGame.
        EnterGame ();
        if( _tcManager.FreeGameAvailable || _tcManager.CanStartPaidGame ){
            CanEnterGame = false;
			RaisePropertyChanged("EnablePlayButton", EnablePlayButton);
            // Disables the button for three seconds to block repeated starts, after which
            // RefreshButton re-enables it.
            StartCoroutine(RefreshButton());
        }
    }

    IEnumerator RefreshButton(){
        yield return new WaitForSeconds(3f);
        CanEnterGame = true;
        RaisePropertyChanged("EnablePlayButton", EnablePlayButton);
    }

    void EnterGame(){
        _tcManager.StartTreeClimbGame();
    }
    #endregion //Accessors

    #region Bindable Properties
    public string EnterGameButtonText{
        get{
            if (_tcManager.FreeGameAvailable) {
                return LocalizationManager.GetString("TreeClimbEnterGameFreeButtonLabel", "Play for Free!", "Label shown on Enter Tree Climb Game button if the game is free");
            } else {
                string label = LocalizationManager.GetString("TreeClimbEnterGameCostButtonLabel", "Play Again {0}{1}", "Label shown on Enter Tree Climb Game button if the game is not free");
                // With a cost of 5 and the default pattern, this gives "Play Again 5" followed by
                // the BonusRolls sprite tag.
                return string.Format(label, _tcManager.PaidGameCost, "<sprite name=\"BonusRolls\">");
            }
        }
    }

    public string FreeplayTime{
        get{
            return _tcManager.FreeplayTime;
        }
    }

    public bool IsInGracePeriod{
        get{
            // This is the fallback when there is no manager. IsTreeClimbComplete is then false, so
            // this yields true and EnablePlayButton is false.
            bool inGracePeriod = !IsTreeClimbComplete;
            if (_tcManager != null) {
                inGracePeriod = _tcManager.IsInGracePeriod() && !IsTreeClimbComplete;
            }
            return inGracePeriod;
        }
    }

    public bool IsTreeClimbComplete{
        get{
            bool treeClimbComplete = false;
            if (_tcManager != null) {
                treeClimbComplete = _tcManager.CurrentTreeClimb != null ? _tcManager.CurrentTreeClimb.Complete : false;
            }
            return treeClimbComplete;

        }
    }

    public bool EnablePlayButton {
        get {
            return CanEnterGame && !LobbyIsClimbing && !IsInGracePeriod;
        }
    }

    bool CanEnterGame { get; set; }
    bool LobbyIsClimbing { get; set; }
    #endregion //Bindable Properties
}
