/*
 * View model for one row of the rematch list. SetData accepts a buddy, a Facebook friend or an
 * invitable friend, records which one in _cellType, and every other member branches on that type
 * to read the same raw object through typed accessors. The profile picture is loaded when the
 * row's content becomes visible and is swapped back to a default when it is hidden, with
 * downloaded sprites released through TextureManager. PlayBuddy either sends a Facebook invite or
 * starts a buddy or phantom game; the game-starting paths end in EnterGame, which downloads the
 * game and shows it on the shared PVP board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using Dice.Client.Modules.UI;
using Facebook.Unity;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class RematchBuddyListCellViewModel : ViewModel
{
    /// <summary>
    /// The object passed to SetData. The three accessors below cast it directly, so each must be
    /// used only when _cellType matches, or the cast throws.
    /// </summary>
    private object _rawInfo;
    private Sprite _playerProfilePicture;

    private Sprite _playerVanityFrame;
    /// <summary>
    /// True while the current picture came from StaticImages. Such sprites are never released to
    /// TextureManager when they are replaced.
    /// </summary>
    private bool _isDefaultPlayerProfilePicture;
    /// <summary>
    /// Returned by PlayTextColor for every cell type except Buddy.
    /// </summary>
    private Color _friendPlayColor = new Color(0.003921569f, 0.33333334f, 0.54901963f, 1f);
    private Color _buddyPlayColor = new Color(0.19215687f, 0.65882355f, 0.18039216f, 1f);
    /// <summary>
    /// Assigned in the Unity inspector and exposed unchanged through SecondaryTextColor.
    /// </summary>
    [SerializeField]
    private Color _secondaryTextColor;


    /// <summary>
    /// Starts as Buddy, the enum's first value, until SetData assigns a type.
    /// </summary>
    private RematchBuddyListCellViewModel.CellType _cellType;
    private Sprite _commodityTexture;
   
    private FriendDto _friendInfo
    {
        get
        {
            return (FriendDto)this._rawInfo;
        }
    }

    private InvitableFriendDto _invitableFriendInfo
    {
        get
        {
            return (InvitableFriendDto)this._rawInfo;
        }
    }

    private BuddyListItem _buddyInfo
    {
        get
        {
            return (BuddyListItem)this._rawInfo;
        }
    }

    private void LoadProfilePicture()
    {
        StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
        if (_rawInfo == null || string.IsNullOrEmpty(this.PictureUrl))
        {
            // Uses the default picture for the user id, or -1 when there is no data or no id;
            // invitable friends have no id, so they always get -1.
            this.PlayerProfilePicture = staticImages.GetDefaultProfilePicture(_rawInfo == null ? -1 : (this.UserId ?? -1));
            _isDefaultPlayerProfilePicture = true;
        }
        else
        {
            // The download runs as a coroutine on this component. A null sprite in the callback
            // means it failed, and the default is used instead.
            this.StartCoroutine(CommonServiceFactory.GetService<TextureManager>().GetSprite(this.PictureUrl, true, sprite =>
            {
                if (sprite == null)
                {
                    this.PlayerProfilePicture = staticImages.GetDefaultProfilePicture(this.UserId ?? -1);
                    _isDefaultPlayerProfilePicture = true;
                }
                else
                {
                    this.PlayerProfilePicture = sprite;
                    _isDefaultPlayerProfilePicture = false;
                }
            }));
        }
    }

    private void LoadFrame(EquippedVanityItems items)
    {
        // A null texture from the vanity manager falls back to the default frame sprite.
        CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(items, texture => { PlayerVanityFrame = texture != null ? texture: CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite; });
    }

    protected override void OnContentVisible()
    {
        base.OnContentVisible();
        this.LoadProfilePicture();
    }

    protected override void OnContentHidden()
    {
        base.OnContentHidden();
        // The setter runs while _isDefaultPlayerProfilePicture still describes the outgoing
        // sprite, so a downloaded picture is released. The flag is set only afterwards, so that
        // the default is not released on the next swap.
        this.PlayerProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_rawInfo == null ? -1 : (this.UserId ?? -1));
        _isDefaultPlayerProfilePicture = true;
    }

    public enum CellType
    {
        Buddy,
        Friend,
        InvitableFriend,
    }

    protected override void Start()
    {
        base.Start();

        // Re-raises PlayerName whenever a version-change event arrives.
        RegisterVersionChangeHandler(evt => RaisePropertyChanged("PlayerName", PlayerName));
    }

    [SupportedDataTypes(new System.Type[] {typeof (BuddyListItem), typeof (FriendDto), typeof (InvitableFriendDto)})]
    public override void SetData(object data)
    {
        base.SetData(data);
        this._rawInfo = data;
        if (data is BuddyListItem)
        {
            this._cellType = RematchBuddyListCellViewModel.CellType.Buddy;
        }
        else if (data is FriendDto)
        {
            this._cellType = RematchBuddyListCellViewModel.CellType.Friend;
        }
        else if (data is InvitableFriendDto)
        {
            this._cellType = RematchBuddyListCellViewModel.CellType.InvitableFriend;
        }
        else
        {
            // Null data has already cleared _rawInfo; the method returns here without raising any
            // changes, and _cellType keeps its previous value.
            if (data == null)
            {
                return;
            }
            // An unsupported type is logged, but the method carries on with the previous
            // _cellType.
            Debug.LogError("This cell has been sent an illegal type: " + data.GetType().ToString());
        }
        if (this._cellType == RematchBuddyListCellViewModel.CellType.InvitableFriend)
        {
            // Rebuilds the incentive texts on every SetData call for invitable friends, each with
            // an empty label. Null incentives produce an empty list.
            this._cachedCommodityTexts = (IList<CommodityText>)Enumerable.ToList<CommodityText>(Enumerable.Select<IncentiveModel, CommodityText>(((IEnumerable<IncentiveModel>)this._invitableFriendInfo.Incentives ?? Enumerable.Empty<IncentiveModel>()), (Func<IncentiveModel, CommodityText>)(incentive => new CommodityText(string.Empty, incentive.Quantity, incentive.CommodityKey, null))));
        }
        // Friend and buddy rows with equipped items load their frame asynchronously; every other
        // case gets the default frame immediately.
        if (this._cellType == RematchBuddyListCellViewModel.CellType.Friend && this._friendInfo != null && this._friendInfo.EquippedVanityItems != null)
        {
            LoadFrame(this._friendInfo.EquippedVanityItems);
        }
        else if (this._cellType == RematchBuddyListCellViewModel.CellType.Buddy && this._buddyInfo != null && this._buddyInfo.EquippedVanityItems != null)
        {
            LoadFrame(this._buddyInfo.EquippedVanityItems);
        }
        else
        {
            PlayerVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
        }
        this.RaiseAllPropertiesChanged();
    }

    private void InviteFriend(InvitableFriendDto invitableFriend)
    {
        CommonServiceFactory.GetService<FacebookManager>().InviteFriend(invitableFriend, delegate(IAppRequestResult gameResponse)
        {
            // A cancelled invite is dropped silently. An error raises the same alert that
            // EnterGame uses.
            if (gameResponse.Cancelled) return;
            if (gameResponse.Error != null)
            {
                Debug.LogError("Error creating game from API: " + gameResponse.Error);
                AlertEvent domainEvent = new AlertEvent
                {
                    Title = LocalizationManager.GetString("GameCreateError", "Sorry!", "Shown when a game has failed to be created per failed response from the server"),
                    Message = LocalizationManager.GetString("GameCreateErrorMessage", "We ran into an error while starting your game on our servers. Please try again in a moment.", "Shown when a game has failed to be created per failed response from the server.")
                };
                DomainEvents.Raise(domainEvent);
            }
            else if (gameResponse.To.NullSafeAny())
            {
                // Only the first recipient id is used to start a phantom game.
                this.StartPhantomGame(gameResponse.To.First());
            }
            else if (UnityEngine.Application.isEditor)
            {
                Debug.Log("You cannot start Phantom games in Editor.");
            }
        });
    }

    private void StartPhantomGame(string phantomUserId)
    {
        IndeterminateOperationPopup popup = new IndeterminateOperationPopup();
        NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
            .CreatePhantomGame(phantomUserId, PhantomUserType.Incentive, StartContext.FacebookRematch,
                gameResponse =>
                {
                    // The popup reservation is released before EnterGame so that EnterGame can
                    // show its own popup for the download.
                    popup.ReleaseReservation();
                    EnterGame(gameResponse);
                });
        NetworkService.QueueNetworkRequest(request);
    }
    private void EnterGame(Response<GameGetResponse> gameResponse)
    {
        if (gameResponse.Error != null)
        {
            Debug.LogError("Error creating game from API: " + gameResponse.Error);
            AlertEvent domainEvent = new AlertEvent
            {
                Title = LocalizationManager.GetString("GameCreateError", "Sorry!", "Shown when a game has failed to be created per failed response from the server"),
                Message = LocalizationManager.GetString("GameCreateErrorMessage", "We ran into an error while starting your game on our servers. Please try again in a moment.", "Shown when a game has failed to be created per failed response from the server.")
            };
            DomainEvents.Raise(domainEvent);
        }
        else if (gameResponse.Data != null)
        {
            IndeterminateOperationPopup transitionPopup = new IndeterminateOperationPopup();
            // The response carries only the game id, so the full game is downloaded before the
            // board is shown.
            CommonServiceFactory.GetService<GamesManager>().DownloadGame(gameResponse.Data.Game.GameId, ( ( error, game ) =>
                {
                    transitionPopup.ReleaseReservation();
                    if (error != null || game == null)
                    {
                        // A null game without an error is logged separately, but both cases show
                        // the same alert.
                        if (game == null)
                        {
                            Debug.LogError("Null received for GetGame even though there was no error reported");
                        }
                        AlertEvent domainEvent = new AlertEvent
                        {
                            Title = LocalizationManager.GetString("OpenGameErrorTitle"),
                            Message = LocalizationManager.GetString("OpenGameErrorMessage")
                        };
                        DomainEvents.Raise(domainEvent);
                    }
                    else
                    {
                        PVPGameBoardViewModel pvpgameBoardView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
                        if (pvpgameBoardView != null)
                        {
                            pvpgameBoardView.Game = game;
                            if (this._cellType == RematchBuddyListCellViewModel.CellType.InvitableFriend)
                                pvpgameBoardView.InvitableFriend = this._invitableFriendInfo;
                            pvpgameBoardView.Show(false);
                        }
                    }
                }));
        }
        else
        {
            // A response with neither an error nor data is only logged.
            Debug.Log("Got response with null data");
        }
    }

    public void PlayBuddy()
    {
        // Invitable friends are checked first because they have no user id.
        if (this._cellType == RematchBuddyListCellViewModel.CellType.InvitableFriend)
        {
            this.InviteFriend(this._invitableFriendInfo);
            return;
        }
        int? userId = this.UserId;
        // Buddies always have an id, and Facebook friends have one when they are also users; those
        // rows start a normal buddy game.
        if (userId.HasValue)
        {
            IndeterminateOperationPopup popUp = new IndeterminateOperationPopup();
            NetworkRequest request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().CreatePvpBuddyGame(UserId.Value, StartContext.RematchBuddy, false,
                gameResponse =>
                {
                    popUp.ReleaseReservation();
                    EnterGame(gameResponse);
                });
            NetworkService.QueueNetworkRequest(request);
        }
        else if (_rawInfo is FriendDto)
        {
            // A Facebook friend without a user id gets a phantom game keyed by their Facebook uid.
            this.StartPhantomGame(this._friendInfo.FacebookUid.ToString());
        }
    }

    public void RemoveBuddyFromRematchList()
    {
        // Only buddy rows can be removed, which matches AllowDelete.
        if (this._cellType != RematchBuddyListCellViewModel.CellType.Buddy)
            return;
        CommonServiceFactory.GetService<RematchBuddyViewModel>().RemoveBuddyFromList(this._buddyInfo);
    }

	public Sprite PlayerProfilePicture
	{
		get
		{
			return this._playerProfilePicture;
		}
		set
		{
			// The old sprite is released only when it differs from the new one, is not null, and
			// was downloaded rather than taken from the defaults.
			if (value != this._playerProfilePicture && this._playerProfilePicture != null && !this._isDefaultPlayerProfilePicture)
			{
				CommonServiceFactory.GetService<TextureManager>().ReleaseSprite(ref this._playerProfilePicture);
			}
			this._playerProfilePicture = value;
			this.RaisePropertyChanged("PlayerProfilePicture", this._playerProfilePicture);
		}
	}

	public Sprite PlayerVanityFrame
	{
		get
		{
			return this._playerVanityFrame;
		}
		set
		{
			this._playerVanityFrame = value;
			this.RaisePropertyChanged("PlayerVanityFrame", this.PlayerVanityFrame);
		}
	}

    public bool AllowDelete
    {
        get
        {
            return this._cellType == RematchBuddyListCellViewModel.CellType.Buddy;
        }
    }

    public string PictureUrl
    {
        get
        {
            // Buddies and friends use their large picture URL; invitable friends have only a
            // single URL.
            if (this._cellType == RematchBuddyListCellViewModel.CellType.Buddy)
                return this._buddyInfo.PictureUrlLarge;
            if (this._cellType == RematchBuddyListCellViewModel.CellType.Friend)
                return this._friendInfo.PictureUrlLarge;
            if (this._cellType == RematchBuddyListCellViewModel.CellType.InvitableFriend)
                return this._invitableFriendInfo.PictureUrl;
            return null;
        }
    }

    public string PlayerName
    {
        get
        {
            // Buddies and friends get a presence prefix before their name; invitable friends show
            // only their name.
            if (this._cellType == RematchBuddyListCellViewModel.CellType.Buddy)
                return this._buddyInfo.GetPresenceString() + this._buddyInfo.Name;
            if (this._cellType == RematchBuddyListCellViewModel.CellType.Friend)
                return this._friendInfo.GetPresenceString() + this._friendInfo.Name;
            else
                return this._invitableFriendInfo.Name;
        }
    }

    public int? UserId
    {
        get
        {
            if (this._cellType == RematchBuddyListCellViewModel.CellType.Buddy)
                return new int?(this._buddyInfo.Id);
            if (this._cellType == RematchBuddyListCellViewModel.CellType.Friend)
                return this._friendInfo.UserId;
            // Invitable friends yield null, and a friend's UserId may itself be null.
            return new int?();
        }
    }

    public bool IsInvitableFriend
    {
        get
        {
            return this._cellType == RematchBuddyListCellViewModel.CellType.InvitableFriend;
        }
    }

    public string PlayerSubtitle
    {
        get
        {
            if (this._cellType == RematchBuddyListCellViewModel.CellType.Friend)
                return LocalizationManager.GetString("FBFriendRematchSubtitle", "Play me now", "Subtitle under a user's name in Rematch View.");
            if (this._cellType == RematchBuddyListCellViewModel.CellType.Buddy)
            {
                GamesManager service = CommonServiceFactory.GetService<GamesManager>();
                // Counts the unfinished games against this buddy; isYourTurn is true if any of
                // them is waiting on the player. For example, three open games with one awaiting
                // your move gives "Currently Playing 3 Games- Your Turn".
                int openGameCount = service.GameSummaries.Where<GameInfoDto>(g =>
                {
                    if (!g.IsGameOver)
                        return g.OpponentUserId == this._buddyInfo.Id;
                    return false;
                }).Count<GameInfoDto>();
                bool isYourTurn = service.GameSummaries.Where<GameInfoDto>(g =>
                {
                    if (!g.IsGameOver && g.OpponentUserId == this._buddyInfo.Id)
                        return g.IsYourTurn;
                    return false;
                }).Any<GameInfoDto>();
                if (isYourTurn)
                    return string.Format(LocalizationManager.GetString("BuddyRematchSubtitleYourTurn", "Currently Playing {0} Games- Your Turn", "Subtitle under a buddy in rematch view, and it's your turn."), openGameCount);
                return string.Format(LocalizationManager.GetString("StartNewGame"), openGameCount);
            }
            // Invitable friends show their first incentive's quantity followed by its sprite text,
            // or an empty string when they have no incentives.
            if (this._invitableFriendInfo.Incentives.NullSafeCount<IncentiveModel>() != 0)
                return LocalizationManager.GetString("FBInviteRematchSubtitle", "Earn: ~~", "Subtitle under a name to Invite FB User").LeanFormat(new object[2]
                {
          this._invitableFriendInfo.Incentives[0].Quantity,
          CommodityStringHelper.GetSprite(this._invitableFriendInfo.Incentives[0].CommodityKey, null, new int?())
                });
            return string.Empty;
        }
    }

    /// <summary>
    /// Set only by SetData for invitable friends; CommodityCost returns an empty sequence for every
    /// other type without reading it.
    /// </summary>
    private IList<CommodityText> _cachedCommodityTexts;

    public IEnumerable<CommodityText> CommodityCost
    {
        get
        {
            if (this._cellType != RematchBuddyListCellViewModel.CellType.InvitableFriend)
                return Enumerable.Empty<CommodityText>();
            return this._cachedCommodityTexts.AsEnumerable<CommodityText>();
        }
    }

    public Color SecondaryTextColor
    {
        get
        {
            return this._secondaryTextColor;
        }
    }

    public Color PlayTextColor
    {
        get
        {
            // Buddy rows use the green color; friend and invitable-friend rows use the blue one.
            if (this._cellType == RematchBuddyListCellViewModel.CellType.Buddy)
                return this._buddyPlayColor;
            return this._friendPlayColor;
        }
    }
}
