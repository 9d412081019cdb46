/*
 * Drives one invite cell for a suggested user. SetData stores the user, hides the cell when it is
 * null, and gives a converted PlayerDto to a child AvatarViewModel. ShowTooltip maps the user's
 * type to a state of the shared ToolTipViewModel, fetched in Start from CommonServiceFactory, and
 * moves that tooltip onto this cell.
 */
using System;
using UnityEngine;
using RentaFen;
using TorneVik.Dice.Common;
using TorneVik.Common;

public class InviteCellViewModel : ViewModel
{
    private SuggestedUser _suggestedUser;
    private ToolTipViewModel _tooltip;

    #region ViewModel Properties and Notifications

    public string PlayerName
    {
        get
        {
            return _suggestedUser == null ? string.Empty : _suggestedUser.DisplayName;
        }
    }

    protected override void Start()
    {
        base.Start();
        _tooltip = CommonServiceFactory.GetService<ToolTipViewModel>();
    }

    public override void SetData(object data)
    {
        base.SetData(data);
        _suggestedUser = (SuggestedUser)data;

        if(_suggestedUser == null)
        {
            gameObject.SetActive(false);
        }
        else
        {         
            AvatarViewModel avatarViewModel = GetComponentInChildren<AvatarViewModel>();
            if (avatarViewModel != null)
            {
                PlayerDto player = DataTransferObjectShims.SuggestedUserToPlayerDto(_suggestedUser);
                avatarViewModel.SetData(player);
            }
        }        
    }

    #endregion
    
    #region Public Methods  

    public InviteCellViewModel()
    {
    }   

    /// <summary>
    /// Types with no state hide the tooltip instead. Both paths send ToggleTooltip upwards, and
    /// DontRequireReceiver keeps that silent when no ancestor handles it.
    /// </summary>
    public void ShowTooltip()
    {
        if (_tooltip != null)
        {
            int state = GetTooltipState();
            if (state < 0)
            {
                HideTooltip();
            }
            else
            {
                SendMessageUpwards("ToggleTooltip", SendMessageOptions.DontRequireReceiver);
                _tooltip.CurrentState = state;
                // The cast requires this cell's transform to be a RectTransform.
                _tooltip.SetPosition((RectTransform)transform);
            }
        }
    }

    private void HideTooltip()
    {
        if (_tooltip != null)
        {
            SendMessageUpwards("ToggleTooltip", SendMessageOptions.DontRequireReceiver);
            _tooltip.ResetPosition();
        }
    }   

    /// <summary>
    /// PromotedBuddy, Buddy and MatchOfTheDay map to 0, 1 and 2; any other type, or no user, gives
    /// -1.
    /// </summary>
    private int GetTooltipState()
    {
        if (_suggestedUser != null)
        {
            switch (_suggestedUser.Type)
            {
                case SuggestedUserType.PromotedBuddy: return 0;
                case SuggestedUserType.Buddy: return 1;
                case SuggestedUserType.MatchOfTheDay: return 2;
                default: return -1;
            }
        }

        return -1;
    }

    #endregion
}
