/*
 * Drives the results screen shown after a tree climb game. It reads the finished game, the
 * signed-in user and the current tree climb from services, and exposes them as bindable scores, an
 * outcome title and prize labels. OnLoaded registers the instance with Views and then waits for
 * three services. Only once the tree climb manager arrives does it subscribe to tree name changes.
 * OnEnable re-raises every property, so the bindings refresh each time the screen is shown.
 */
using UnityEngine;
using System.Xml.Serialization;

using RentaFen;
using Dice.Client;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Game;

using TorneVik.Common;
using TorneVik.Client.Services;

public class TreeClimbConsequenceViewModel : ViewModel
{
    #region Variables
    /// <summary>
    /// These are set asynchronously in OnLoaded. The bindable properties and navigation methods
    /// dereference them, so they rely on the matching WaitForService callbacks having run first.
    /// </summary>
    private TreeClimbManager _treeClimbManager;
    private UserService _userService;
    private Views _views;
    #endregion //Variables



    #region Loading


    // Called by the binder when the view is loaded.
    void OnLoaded(){
        // This is assigned before the waits below, so the Views entry exists even while the fields
        // are still null.
        CommonServiceFactory.GetService<Views>().TreeClimbConsequenceViewModel = this;
        Dice.Client.ServiceUtility.WaitForService<TreeClimbManager>((tcManager)=>{
            _treeClimbManager = tcManager;
            // Subscribing inside the callback attaches the handler only after _treeClimbManager is
            // non-null.
            SetListeners();
        });
        Dice.Client.ServiceUtility.WaitForService<TorneVik.Client.Services.UserService>((userService)=>{
            _userService = userService;
        });
        Dice.Client.ServiceUtility.WaitForService<Views>((views)=>{
            _views = views;
        });
    }
    protected override void OnEnable(){
        base.OnEnable ();
        // Re-publishes every bindable property, so the bindings pick up the manager's current
        // finished game and tree climb state each time the screen is enabled.
        RaiseAllPropertiesChanged ();
    }
    #endregion //Loading


    #region Listeners
    private void SetListeners(){
        _treeClimbManager.OnPropertyChanged += HandleTreeClimbManagerPropertyChange;
    }
    #endregion


    #region Accessors
    /// <summary>
    /// Formats a score with the localized TreeClimbScore pattern. With the default "{0}{1}"
    /// pattern, a score of 25 becomes "25" followed by the snowflake sprite string.
    /// </summary>
    private string GetPrizeText(int score){
        string prizeText = LocalizationManager.GetString ("TreeClimbScore", "{0}{1}", "Scores shown in tree climb to display a number for the score, and the commodity next to it");
        return string.Format(prizeText, score, CommodityStringHelper.GetSprite ("Snowflake"));
    }
    #endregion //Accessors


    #region Navigation
    public void NavigateBack(){
        // Pop entry returns to the lobby, while EnterLobby uses Swap instead. Both need _views to
        // have been set by OnLoaded's callback.
        StartCoroutine(_views.TreeClimbLobbyView.Show(TreeClimbLobbyViewModel.EntryMethod.Pop, true));
    }
    #endregion //Navigation

    
    #region Update/Refresh
    private void HandleTreeClimbManagerPropertyChange(string propertyName){
        // Only tree name changes are forwarded. Any other manager property change reaches the
        // bindings only through the full refresh in OnEnable.
        if(propertyName == "CurrentTreeName")
            RaisePropertyChanged("EventName", EventName);
    }
    #endregion //Update/Refresh

    public void EnterLobby(){
        StartCoroutine (_views.TreeClimbLobbyView.Show (TreeClimbLobbyViewModel.EntryMethod.Swap, true));
    }



    #region Bindable Properties

    public string EventName{
        get{
            return _treeClimbManager.CurrentTreeName;   
        }
    }

    public bool ResultsPending {
        get {
            Game game = _treeClimbManager.FinishedGame;
            // True when the finished game's status is Complete. GameOutcomeText tests this before
            // any other status.
            return game.Status == GameStatus.Complete;
        }
    }

    public bool HasUnclaimedReward {
        get {
            return _treeClimbManager.HasScoreReachedUnclaimedFixedReward;
        }
    }

    public string GameOutcomeText {
        get {
            // Stays empty when no status branch below matches, so the bound label shows nothing.
            string outcome = string.Empty;
            if (ResultsPending) {
                outcome = LocalizationManager.GetString("TreeClimbConsequenceResultPendingTitle", "You Scored", "Label for the results if the results are pending");
            } else {
                Game game = _treeClimbManager.FinishedGame;
                if (game.Status == GameStatus.Complete) {
                    if(_userService.User.Id == game.WinningPlayerId){
                        outcome = LocalizationManager.GetString("TreeClimbConsequenceResultWonTitle", "You Won!", "Label for the results if the player has won");
                    } else {
                        outcome = LocalizationManager.GetString("TreeClimbConsequenceResultSecondPlaceTitle", "You Finished 2nd", "Label for the results if the player has come in second");
                    }
                }
                else if (game.Status == GameStatus.Tied){
                    outcome = LocalizationManager.GetString("TreeClimbConsequenceResultTiedTitle", "It's a Tie!", "Label for the results if the player has tied");
                }
            }
            return outcome;
        }
    }

    public int Score {
        get {
            int score = 0;
            Game game = _treeClimbManager.FinishedGame;
            // Picks the signed-in user's side by comparing ids with Player1, and any other id
            // falls to Player2. For example, a user whose id matches Player2 gets Player2.Score.
            if(_userService.User.Id == game.Player1.UserId)
            { // Player is Player 1
                score = game.Player1.Score;
            }
            else
            {
                score = game.Player2.Score;
            }
            return score;
        }
    }

    public string WinnerPrizeText{
        get{
            // The win, loss and tie prizes come from the current tree climb's configured scores.
            // PlayerPrizeText shows the manager's NewSnowflakes value instead.
            return GetPrizeText(_treeClimbManager.CurrentTreeClimb.WinScore);
        }
    }

    public string SecondPlacePrizeText{
        get{
            return GetPrizeText(_treeClimbManager.CurrentTreeClimb.LossScore);
        }
    }

    public string TiedPrizeText{
        get{
            return GetPrizeText(_treeClimbManager.CurrentTreeClimb.TieScore);
        }
    }

    public string PlayerPrizeText{
        get{
            return GetPrizeText(_treeClimbManager.NewSnowflakes);
        }
    }

    public int OpponentScore{
        get{
            int score = 0;
            Game game = _treeClimbManager.FinishedGame;
            // This is the mirror of Score: when the user is not Player1, the opponent is Player1;
            // otherwise it is Player2.
            if(_userService.User.Id != game.Player1.UserId)
            {
                score = game.Player1.Score;
            }
            else
            {
                score = game.Player2.Score;
            }
            return score;
        }
    }

    public bool LobbyIsAvailable{
        get{
            return _treeClimbManager.LobbyIsAvailable;
        }
    }
    #endregion //Bindable Properties
}
