/*
 * Shows the popup that confirms an invite to a friend, with the friend's name, picture and any
 * reward. Show loads the scene, stores the friend and pushes the view on the root stack. When the
 * segue finishes, the picture is loaded and all properties are renotified. Disabling the object
 * clears the friend and the picture, and Continue pops the view. A downloaded picture is released
 * through the texture manager when it is replaced; default pictures are not released.
 */
using UnityEngine;
using TorneVik.Common;
using Dice.Client;
using TorneVik.Client.Services;
using Dice.Client.Modules.Localization;

public class InviteSentViewModel : RentaFen.ViewModel
{
    private InvitableFriendDto _friend;
    private Sprite _playerProfilePicture;
    private bool _isDefaultPlayerProfilePicture;

    #region static methods

    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();

        // The picture loader starts a coroutine, so it runs only while the object is active and
        // enabled.
        if (isActiveAndEnabled)
        {
            LoadProfilePicture();
        }

        RaiseAllPropertiesChanged();
    }

    void OnDisable()
    {
        this._friend = null;
        // Setting null through the property releases a downloaded picture before the friend is
        // forgotten.
        this.PlayerProfilePicture = null;
        this.RaiseAllPropertiesChanged();
    }

    public static void Show(InvitableFriendDto friend)
    {
        CommonServiceFactory
            .GetService<SceneLoader>()
            .LoadSceneForViewModel<InviteSentViewModel>(vm =>
            {
                // The friend is set before the push, since the segue completion reads it to load
                // the picture.
                vm._friend = friend;
                CommonServiceFactory.GetService<RootViewStack>().Push(vm);
            });
    }

    #endregion static methods

    #region private methods

    private void LoadProfilePicture()
    {
        StaticImages staticImages = CommonServiceFactory.GetService<StaticImages>();
        if (staticImages != null)
        {
            // A friend with no picture URL, or a failed download, gets the default picture built
            // from the friend's name.
            if (string.IsNullOrEmpty(this._friend.PictureUrl))
            {
                PlayerProfilePicture = staticImages.GetDefaultProfilePicture(this._friend.Name);
                // The flag is set after the setter runs, so during the setter it still describes
                // the picture being replaced.
                _isDefaultPlayerProfilePicture = true;
            }
            else
            {
                StartCoroutine(CommonServiceFactory.GetService<TextureManager>()
                    .GetSprite(this._friend.PictureUrl, true, sprite =>
                    {
                        if (sprite == null)
                        {
                            PlayerProfilePicture = staticImages.GetDefaultProfilePicture(this._friend.Name);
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
    }

    #endregion private methods

    #region properties

    public Sprite PlayerProfilePicture
    {
        get
        {
            return this._playerProfilePicture;
        }
        set
        {
            // Only a previous, different, downloaded picture is released; default pictures and a
            // reassignment of the same sprite are kept.
            if (value != this._playerProfilePicture && this._playerProfilePicture != null && !_isDefaultPlayerProfilePicture)
                CommonServiceFactory.GetService<TextureManager>().ReleaseSprite(ref this._playerProfilePicture);
            this._playerProfilePicture = value;
            this.RaisePropertyChanged("PlayerProfilePicture", this._playerProfilePicture);
        }
    }

    public string PlayerName
    {
        get
        {
            return this._friend == null ? null : this._friend.Name;
        }
    }

    public string RewardText
    {
        get
        {
            // Only the first incentive is shown; a missing friend or no incentives gives an empty
            // string.
            if (this._friend != null && this._friend.Incentives.NullSafeCount() > 0)
            {
                return LocalizationManager.GetString("InviteSentRewardText", "If your buddy plays a turn, you get ~ ~!", "Description on invite sent popup")
                    .LeanFormat(this._friend.Incentives[0].Quantity, this._friend.Incentives[0].CommodityKey.GetSprite());
            }
            else
            {
                return string.Empty;
            }
        }
    }

    #endregion properties

    #region public methods

    public void Continue()
    {
        CommonServiceFactory.GetService<RootViewStack>().Pop();
    }

    #endregion public methods
}
