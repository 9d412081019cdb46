/*
 * Backs one defeated-master reward cell: SetData stores the model, clears the icon and starts an
 * async avatar load, then parses the master's three theme colours and raises change notifications.
 * The getters read that stored state, and each returns an empty string until a model has been set.
 * The icon getter shows a loading spinner until the avatar callback fills it in.
 */
using Dice.Client;
using Dice.Client.Modules.Localization;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class DMSRewardCellViewModel : RentaFen.ViewModel
{
    DefeatedMasterModel _data;
    Sprite _diceMasterIcon;
    Color _masterStrokeColor = new Color(0, 0, 0, 0);
    Color _masterBottomColor = new Color(0, 0, 0, 0);
    Color _masterTopColor = new Color(0, 0, 0, 0);

    public override void SetData(object data)
    {
        // Data that is not a DefeatedMasterModel leaves _data null and returns early, so the text
        // getters fall back to empty strings.
        _data = data as DefeatedMasterModel;
        if (_data == null)
            return;
     
        // The icon is cleared first so that a reused cell shows the spinner, not the previous
        // master's avatar, while the new one loads.
        _diceMasterIcon = null;
        // Captures the model this load was made for, so a callback that finishes after SetData has
        // moved on to another model is ignored.
        DefeatedMasterModel requested = _data;
        TorneVik.Common.CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_data.Master.AvatarPath,
            delegate(Sprite tex)
            {
                if (tex && _data == requested)
                {
                    _diceMasterIcon = tex;
                    RaisePropertyChanged("DiceMasterIcon", DiceMasterIcon);
                }
            });

        SetMasterColors(_data.Master.ThemeSettings.BackgroundStrokeColor,
            _data.Master.ThemeSettings.BackgroundBottomColor,
            _data.Master.ThemeSettings.BackgroundTopColor);
        RaisePropertyChanged("ProfileBackgroundGradient", ProfileBackgroundGradient);
        RaisePropertyChanged("DMSProfileStroke", DMSProfileStroke);
        // The next three lines notify the derived colour properties by name before the general
        // notification for all properties.
        this.RaiseAllPropertiesChanged();
    }

    #region View Methods

    public Sprite DiceMasterIcon
    {
        get
        {
            return _diceMasterIcon ?? CommonServiceFactory.GetService<StaticImages>().LoadingSpinnerSprite;
        }
    }

    public Color[] ProfileBackgroundGradient
    {
        get
        {
            // Builds a new array on each read, top colour first and bottom colour second.
            return new Color[2] { _masterTopColor, _masterBottomColor };
        }
    }

    public Color DMSProfileStroke
    {
        get { return _masterStrokeColor; }
    }

    public string RewardString
    {
        get
        {
            if (_data == null)
                return string.Empty;
            return Dice.Client.DiceMasters.TowerInfoModelExtensions.GetRewardString(_data.Rewards.NullSafeEnumerable());
        }
    }

    public string DiceMasterName
    {
        get
        {
            if (_data == null)
                return string.Empty;
            return _data.Master.Name;
        }
    }

    public string DiceMasterScore
    {
        get
        {
            if (_data == null)
                return string.Empty;

            // Placeholder {0} takes the player's score and {1} the master's, so scores of 3 and 1
            // give "Won 3:1" with the default text.
            string entireString = LocalizationManager.GetString("WonDMSSubtitle", "Won {0}:{1}", "Text snippet saying the player won, with the score being the {0} vs {1}. the player is {1}");
            return string.Format(entireString, _data.PlayerScore, _data.MasterScore);
        }
    }

    #endregion

    /// <summary>
    /// Arguments are stroke, bottom and top, in that order, each an HTML colour string parsed
    /// straight into its field.
    /// </summary>
    void SetMasterColors(string s1, string s2, string s3)
    {
        ColorUtility.TryParseHtmlString(s1, out _masterStrokeColor);
        ColorUtility.TryParseHtmlString(s2, out _masterBottomColor);
        ColorUtility.TryParseHtmlString(s3, out _masterTopColor);
    }
}
