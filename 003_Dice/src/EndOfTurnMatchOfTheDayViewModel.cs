/*
 * Opponent promo for the match of the day. The suggested-users manager supplies the user, and its
 * "MatchOfTheDayUser" change reloads that user. The handler added in Start is removed in
 * OnDestroy. PrizeText formats the user's first incentive, and OnClickPlay starts the match while
 * holding IsLoading true until the callback returns.
 */
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using RentaFen;

public class EndOfTurnMatchOfTheDayViewModel : EndOfTurnBaseMatchViewModel
{
    protected override void Start()
    {
        base.Start();
        _suggestedUsersManager.OnPropertyChanged += OnSuggestedUsersPropertyChanged;
    }

    private void OnSuggestedUsersPropertyChanged(string propertyName)
    {
        if (propertyName == "MatchOfTheDayUser")
        {
            GetMatchUser();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_suggestedUsersManager != null)
        {
            _suggestedUsersManager.OnPropertyChanged -= OnSuggestedUsersPropertyChanged;
        }
    }

    protected override void GetMatchUser()
    {
        // Changes nothing when the manager has no match-of-the-day user yet, so the previous user
        // and images stay.
        if (_suggestedUsersManager != null && _suggestedUsersManager.MatchOfTheDayUser != null)
        {
            MatchUser = _suggestedUsersManager.MatchOfTheDayUser;
            LoadImages();
        }
    }

    public string PrizeText
    {
        get
        {
            // For example, a first incentive of quantity 100 puts "100 " plus the coloured sprite
            // into the template's {0}, giving "Try to Earn 100" and the sprite by default. Without
            // a usable first incentive the result is an empty string.
            if (_matchUser != null && _matchUser.Incentives != null && _matchUser.Incentives.Length > 0 && _matchUser.Incentives[0] != null)
            {
                //Add prize/reward
                return string.Format(LocalizationManager.GetString("EndOfTurnMatchOfTheDayPrize", "Try to Earn {0}", "Displays the reward information in the Match of the Day end of turn promo"), _matchUser.Incentives[0].Quantity + " " + CommodityStringHelper.GetColoredSprite(_matchUser.Incentives[0].CommodityKey, ColorDatabase.Asset.GetEntry("WBThemeColorLightTextOnLightBackgroundContrast").colorValue));
            }

            return string.Empty;
        }
    }

    public void OnClickPlay()
    {
        // The IsLoading check stops a second start while a request is pending. A null game only
        // clears IsLoading.
        if (_matchUser != null && !IsLoading)
        {
            IsLoading = true;
            _suggestedUsersManager.StartMatchOfTheDayGame((Game game) =>
            {
                IsLoading = false;
                if (game != null)
                {
                    PVPGameBoardViewModel pvpGameBoardViewModel = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                    if (pvpGameBoardViewModel != null)
                    {
                        pvpGameBoardViewModel.Game = game;
                    }
                }
            });
        }
    }
}
