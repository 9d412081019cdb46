/*
 * Binds one weekly challenge lobby row to its WeeklyChallengeLobbyCellModel. SetData stores the
 * model and raises only the properties that fit the row's type. Buddy rows then load a profile
 * picture and vanity frame asynchronously. The player's own row writes a static score that every
 * milestone row compares against to decide whether its box is opened, a prize or a mega box.
 * Tapping a milestone pushes the milestone info view, and tapping a buddy opens their stats.
 */
using System;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.UI;
using Dice.Client;
using TorneVik.Common;
using TorneVik.Client.Services;
using RentaFen;
using TorneVik.Dice.Common;

public class WeeklyChallengeLobbyCellViewModel : ScrollableLobbyCellViewModel
{
    #region Attributes
    private WeeklyChallengeLobbyCellModel _data;
    private Sprite _buddyPicture;
    private Sprite _buddyVanityFrame;
    /// <summary>
    /// Shared by all cells and written only by the Me row, so milestone rows bound before it
    /// compare against the previous value, which starts at 0.
    /// </summary>
    private static int _currentPlayerScore;
    /// <summary>
    /// Blocks repeat milestone popups until the info popup's HidePopup or OnDisable clears it.
    /// </summary>
    public static bool MilestonePressed;
    #endregion
    #region Public Properties
    /// <summary>
    /// The extra arguments supply the fallback pattern and a description for the localization key.
    /// </summary>
    public string Score { get { return string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("WeeklyChallengeScore", "{0} pts", "Scores shown in the weekly challenge lobby."), _data.Score); } }

    public Sprite RankSprite { get { return _data.Rank; }}

    public bool AnchorLeft { get { return _data.AnchorLeft; }}

    public float CaretPosition{ get{ return _data.CaretPosition; } }

    public UnityEngine.Sprite  BackgroundTile { get{ return _data.BackgroundTile; } }

    public UnityEngine.Sprite RainbowTile { get{ return _data.RainbowTile; } }

    public bool IsRainbow {get{return _data.IsRainbow;}}

    public Sprite BuddyPicture { get{ return _buddyPicture; } }

    public Sprite BuddyVanityFrame { get{ return _buddyVanityFrame; } }

    public string BuddyName { get{ return (_data.Buddy == null ? string.Empty : _data.Buddy.Name); } }

    public bool IsMilestone { get {return _data.Type == WeeklyChallengeLobbyCellModel.CellType.Milestone; }}
    public bool IsEndGoal {get{ return _data.Type == WeeklyChallengeLobbyCellModel.CellType.EndGoal; }}
    public bool IsBuddy {get{ return _data.Type == WeeklyChallengeLobbyCellModel.CellType.Buddy; }}
    public override bool IsMe { get { return _data.Type == WeeklyChallengeLobbyCellModel.CellType.Me; } }
    /// <summary>
    /// Only an unopened milestone can be a mega box, and only when its score is strictly above the
    /// challenge goal; with goal 350, a milestone of 400 qualifies but one of exactly 350 does not.
    /// </summary>
    public bool IsMegaBox { get {
            if (!IsOpenedBox)
            {
                WeeklyChallengeManager weeklyChallengeManager = CommonServiceFactory.GetService<WeeklyChallengeManager>();
                if (_data.Score > weeklyChallengeManager.CurrentChallenge.Goal)
                    return true;
            }
            return false;
            }}
    /// <summary>
    /// With player score 300 and goal 350, a milestone at 250 is opened, at 320 is a prize box, and
    /// at 400 is a mega box.
    /// </summary>
    public bool IsPrizeBox {get {return !IsOpenedBox && !IsMegaBox;}}

    public bool IsOpenedBox { get{ return _currentPlayerScore >= _data.Score; } }

    public override int Index { get{ return _data.Index; } }

    /// <summary>
    /// Ranks 4 and up show the rank as text; ranks 1 to 3 do not.
    /// </summary>
    public bool HasTextRank { get { return _data.CellRank > 3; }}
    public string PlayerRank { get { return _data.CellRank.ToString(); } }

    #endregion
    #region Public Methods
    public WeeklyChallengeLobbyCellViewModel()
    {
    }
    /// <summary>
    /// The type flags and tiles are raised for every row. The switch then raises only the values
    /// each type shows, and EndGoal rows raise nothing more.
    /// </summary>
    public override void SetData(object data)
    {
        base.SetData(data);

        _data = (WeeklyChallengeLobbyCellModel)data;
        RaisePropertyChanged("IsMilestone", IsMilestone);
        RaisePropertyChanged("IsEndGoal", IsEndGoal);
        RaisePropertyChanged("IsBuddy", IsBuddy);
        RaisePropertyChanged("IsMe", IsMe);
        RaisePropertyChanged("IsRainbow", IsRainbow);
        RaisePropertyChanged("RainbowTile", RainbowTile);
        RaisePropertyChanged("BackgroundTile", BackgroundTile);

       switch (_data.Type)
        {
            case WeeklyChallengeLobbyCellModel.CellType.Buddy:
                RaisePropertyChanged("Score", Score);
                RaisePropertyChanged("BuddyName", BuddyName);
                RaisePropertyChanged("RankSprite", RankSprite);
                RaisePropertyChanged("AnchorLeft", AnchorLeft);
                RaisePropertyChanged("CaretPosition", CaretPosition);
                RaisePropertyChanged("PlayerRank", PlayerRank);
                RaisePropertyChanged("HasTextRank", HasTextRank);

                UpdateBuddyPicture();
                UpdateBuddyVanityFrame();
                break;
            case WeeklyChallengeLobbyCellModel.CellType.Milestone:
                RaisePropertyChanged("IsMegaBox", IsMegaBox);
                RaisePropertyChanged("IsPrizeBox", IsPrizeBox);
                RaisePropertyChanged("IsOpenedBox", IsOpenedBox);
                break;
           case WeeklyChallengeLobbyCellModel.CellType.Me:
                RaisePropertyChanged("Score", Score);
                RaisePropertyChanged("RankSprite", RankSprite);
                RaisePropertyChanged("AnchorLeft", AnchorLeft);
                RaisePropertyChanged("CaretPosition", CaretPosition);
                RaisePropertyChanged("PlayerRank", PlayerRank);
                RaisePropertyChanged("HasTextRank", HasTextRank);
                // Stored after the Me row's values are raised, so later milestone bindings can
                // compare against this score.
                _currentPlayerScore = _data.Score;
                break;
        }
    }

    private void UpdateBuddyVanityFrame()
    {
        VanityItemManager vanityManager = CommonServiceFactory.GetService<VanityItemManager>();
        VanityItem vanityFrame = vanityManager.GetEquippedVanityItemForUserId(_data.Buddy.UserId, VanityItem.VanityItemType.VanityFrames.ToString());
        // The frame arrives in a callback, so BuddyVanityFrame stays at its previous value until
        // the load finishes.
        CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(vanityFrame.CommodityKey, delegate(Sprite texture) {
            _buddyVanityFrame = texture;
            RaisePropertyChanged("BuddyVanityFrame", _buddyVanityFrame);
        });
    }

    private void UpdateBuddyPicture()
    {
        TextureManager textureManager = CommonServiceFactory.GetService<TextureManager>();
        StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();

        // Frees the earlier loaded texture before reuse but never the shared default sprite.
        if (_buddyPicture != null && _buddyPicture != staticImages.DefaultProfilePictureSprite)
            textureManager.ReleaseTexture(_buddyPicture.texture);

        _buddyPicture = staticImages.DefaultProfilePictureSprite;

        // StartCoroutine needs an active GameObject, so inactive rows and buddies with no small
        // picture keep the default sprite.
        if (gameObject.activeInHierarchy && !string.IsNullOrEmpty(_data.Buddy.UserPicture.Small))
        {
            StartCoroutine(textureManager.GetSprite(_data.Buddy.UserPicture.Small, delegate(Sprite texture) {
                 _buddyPicture = texture;
                 RaisePropertyChanged("BuddyPicture", _buddyPicture);
             }));
        }
    }

    public void ShowMilestoneInfos()
    {
        if (CommonServiceFactory.ServiceExists<WeeklyChallengeMilestoneInfosViewModel>() && MilestonePressed == false)
        {
            MilestonePressed = true;

            WeeklyChallengeManager weeklyChallengeManager = CommonServiceFactory.GetService<WeeklyChallengeManager>();
            // Refreshes the challenge before the info view is filled, so it reflects the current
            // goal.
            weeklyChallengeManager.UpdateCurrentChallenge();

            CommonServiceFactory.GetService<WeeklyChallengeMilestoneInfosViewModel>().SetScore(_data.Score);
            CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<WeeklyChallengeMilestoneInfosViewModel>(), true, true);
        }
    }

    public virtual void OpenRivalStats()
    {
        // Converts the buddy to the DTO that the stats view expects, and nothing opens when no
        // StatsView is available.
        PlayerDto playerDto = DataTransferObjectShims.UserInfoToPlayerDto(_data.Buddy);

        Views views = CommonServiceFactory.GetService<Views>();

        if (views.StatsView != null)
        {
            views.StatsView.SetStatsSettings(true, true, null, playerDto);
            CommonServiceFactory.GetService<RootViewStack>().Push(views.StatsView, false, true);
        }
    }
    #endregion
}
