/*
 * Row view model for one blocked user. SetData stores the BlockListItem, Start picks a profile
 * image, and Unblock asks the BlockedManager to remove the item's Id. SetData must run before
 * Start, because Start reads the item.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Common;

public class BlockedUserViewModel : ViewModel
{
    private BlockListItem _listItem;
    private Sprite _userImage;

    [SupportedDataTypes(typeof(BlockListItem))]
    public override void SetData(object data)
    {
        base.SetData(data);
        _listItem = (BlockListItem)data;
    }

    protected override void Start()
    {
        base.Start();

        // The default sprite shows until the download callback replaces it and raises UserImage;
        // with no picture URL, a default sprite chosen by the user's Id is used instead.
        _userImage = CommonServiceFactory.GetService<StaticImages>().DefaultProfilePictureSprite;
        if (!string.IsNullOrEmpty(_listItem.PictureUrlMedium))
        {
            StartCoroutine(CommonServiceFactory.GetService<Dice.Client.TextureManager>().GetSprite(
                _listItem.PictureUrlMedium,
                true,
                image =>
                {
                    _userImage = image;
                    RaisePropertyChanged("UserImage", image);
                }));
        }
        else
        {
            _userImage = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(
                _listItem.Id);
        }
    }

    public Sprite UserImage
    {
        get
        {
            if (_userImage != null)
            {
                return _userImage;
            }
            else
            {
                return null;
            }
        }
    }
    public string UserName
    {
        get
        {
            return _listItem != null ? _listItem.Name : null;
        }
    }

    /// <summary>
    /// Both names lead to the same removal, so either can be bound.
    /// </summary>
    public void UnblockBuddy()
    {
        Unblock();
    }

    public void Unblock()
    {
        CommonServiceFactory.GetService<BlockedManager>().RemoveBuddy(_listItem.Id);
    }

}
