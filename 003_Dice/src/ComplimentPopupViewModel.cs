/*
 * Drives a popup for complimenting another user on a dice or frame item. SetData stores a
 * ComplimentDto, clears the complimented flag and calls Refresh, which picks a sprite and raises
 * change notifications for the bound ItemImage, ItemName and HasComplimented properties. Refresh
 * does nothing while the object is inactive, so OnEnable repeats it. Compliment sends a chat
 * message into the latest game against the target user, or raises an alert when no such game is
 * found.
 */
using System;
using TorneVik.Client.Services;
using TorneVik.Common;

using TorneVik.Dice.Common;
using UnityEngine;
using Dice.Client;
using Dice.Client.Modules.UI;
using RentaFen;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Game;
using System.Text;
using System.Linq;


public class ComplimentPopupViewModel : ViewModel
{
    /// <summary>
    /// itemType is kept apart from item so that a classic (null) item can still tell dice from
    /// frame.
    /// </summary>
    public class ComplimentDto
    {
        public VanityItem item;
        public PlayerDto targetUser;
        public VanityItem.VanityItemType itemType;

        public bool IsClassic {
            get {
                return item == null;
            }
        }
    }

    #region Serialized Fields
    [SerializeField]
    private VanityCollectionCellViewModel _detailedCell;
    #endregion

    #region Fields
    private ComplimentDto _data;

    private bool _hasComplimented;

    private Sprite _image;

    private bool _showDetailedCell;
    #endregion

    #region Unity
    protected virtual void OnLoaded()
    {
        CommonServiceFactory.Register<ComplimentPopupViewModel>(this);
    }
    #endregion

    #region ViewModel Overrides
    public override void SetData(object data)
    {
        base.SetData(data);

        // A payload of another type throws InvalidCastException; null is accepted and makes
        // Refresh return early.
        _data = (ComplimentDto)data;
        _hasComplimented = false;
        Refresh();
    }

    /// <summary>
    /// Feeds the item to the detailed cell before the one-argument SetData resets the flag and
    /// refreshes.
    /// </summary>
    public void SetData(object data, bool showDetailedView)
    {
        ShowDetailedCell = showDetailedView;

        _data = (ComplimentDto)data;
        if (_data != null) {
            _detailedCell.SetData(_data.item);
        }

        SetData(data);
    }

    protected void Refresh()
    {
        if (_data == null || !gameObject.activeInHierarchy) {
            return;
        }

        // Starts from a default sprite chosen by item type, so ItemImage has a value before any
        // load finishes and when the item is classic.
        _image = _data.itemType == VanityItem.VanityItemType.VanityDice ? CommonServiceFactory.GetService<StaticImages>().DefaultDieSprite : CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;

        if (!_data.IsClassic) {
            // The callback may arrive after Refresh returns, so on this path ItemImage is
            // announced only from inside it; a null texture falls back to the default frame
            // sprite.
            CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(_data.item.CommodityKey, (texture) => {
                if (texture == null) {
                    _image = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
                } else {
                    _image = texture;
                }

                RaisePropertyChanged("ItemImage", ItemImage);
            });
        } else {
            RaisePropertyChanged("ItemImage", ItemImage);
        }
            

        RaisePropertyChanged("ItemName", ItemName);
        RaisePropertyChanged("HasComplimented", HasComplimented);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Refresh();
    }
    #endregion

    #region View Hooks
    public void Compliment()
    {
        // The flag is set and announced before the game lookup, so it is true even when the alert
        // path below is taken; only SetData clears it.
        _hasComplimented = true;
        RaisePropertyChanged("HasComplimented", HasComplimented);

        // Keeps only games against the target user that have a last-move date and takes the one
        // with the greatest such date; that game's GameId receives the message.
        GameInfoDto game = CommonServiceFactory.GetService<GamesManager>().GameSummaries
            .Where(game2 => game2.OpponentUserId == _data.targetUser.UserId && game2.LastMoveDate.HasValue)
            .MaxBy(game2 => game2.LastMoveDate.Value, true);

        if (game == null) {
            AlertEvent alert = new AlertEvent();
            alert.Title = LocalizationManager.GetString("CannotComplimentTitle", "Sorry!", "Shown when the user is unable to compliment buddy.");
            alert.Message = LocalizationManager.GetString("CannotComplimentMessage", "You cannot compliment your buddy at this time. Please try again later!", "Message shown when the user is unable to compliment buddy.");
            DomainEvents.Raise(alert);
        } else {
            string formatString = null;
            if (_data.itemType == VanityItem.VanityItemType.VanityDice) {
                formatString = LocalizationManager.GetString("ComplimentMessageDice", "I love your {0} Dice!", "A chat compliment a user can give to another about the dice item named {0}");
            } else {
                formatString = LocalizationManager.GetString("ComplimentMessageFrame", "I love your {0} Frame!", "A chat compliment a user can give to another about the frame item named {0}");
            }
            string message = _data.item == null ? LocalizationManager.GetString("ClassicItem", "Classic", "Name for a classic dice/frame.") : _data.item.CommodityName;

            Conversation.SendMessage(game.GameId, _data.targetUser.UserId, String.Format(formatString, message), null);
        }
    }

    public void Close()
    {
        CommonServiceFactory.GetService<RootViewStack>().Pop(null);
    }

    public bool HasComplimented
    {
        get
        {
            return _hasComplimented;
        }
    }

    public Sprite ItemImage
    {
        get
        {
            return _image;
        }
    }

    public string ItemName
    {
        get
        {
            return _data.item == null ? LocalizationManager.GetString("ClassicItem", "Classic", "Name for a classic dice/frame.") : _data.item.CommodityName;
        }
    }

    public bool ShowDetailedCell
    {
        get
        {
            return _showDetailedCell;
        }
        set
        {
            _showDetailedCell = value;
            RaisePropertyChanged("ShowDetailedCell", ShowDetailedCell);
        }
    }
    #endregion
}
