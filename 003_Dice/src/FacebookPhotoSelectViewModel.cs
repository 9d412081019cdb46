/*
 * Drives a three-step picker for a new profile picture: browsing Facebook albums, browsing one
 * album's photos, then cropping one in the FacebookPhotoCropper. _mode holds the step.
 * SetSelectedAlbum moves between albums and photos, CropPhoto enters cropping, and ExitSettings
 * steps back one level. Each change calls Refresh so bound views re-read Items and HeaderText.
 * SaveCrop copies the cropped region from the downloaded image, uploads it, and on success leaves
 * the picker entirely.
 */
using System.Collections.Generic;
using RentaFen;
using System.Linq;
using UnityEngine;
using TorneVik.Common;
using Dice.Client;
using Dice.Client.Modules.UI;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.Networking;
using TorneVik.Client.Services;

public class FacebookPhotoSelectViewModel : ViewModel
{
    public enum Mode
    {
        Albums,
        Photos,
        Cropping
    }
	
	RootViewStack _rootViewStack;
	FacebookManager _facebookManager;

	FacebookAlbumResponseDtos.FacebookAlbumDto _selectedAlbum;

	bool _initialized;

	/// <summary>
	/// Defaults to Albums. CropPhoto needs Photos, which SetSelectedAlbum sets only for a non-null
	/// album, so _selectedAlbum is set whenever this is Photos or Cropping.
	/// </summary>
	Mode _mode;

    public FacebookPhotoCropper cropper;
	
	protected virtual void OnLoaded()
	{
        CommonServiceFactory.Register<FacebookPhotoSelectViewModel>(this);
	}
	
	void HandleHardwareBack()
	{
        // The back handler stays registered while the picker is hidden, so it must ignore events
        // then; otherwise it returns to the album list from any step.
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        this.SetSelectedAlbum(null);
        this.cropper.gameObject.SetActive(false);
    }
	
	protected override void Start()
	{
        _rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
        _facebookManager = CommonServiceFactory.GetService<FacebookManager>();
		
		// Refreshes when the manager reports new album data, because the Albums list reads
		// FacebookAlbumData directly.
		_facebookManager.OnPropertyChanged += (property) =>
		{
			if (property == "FacebookAlbumData")
			{
				Refresh();
			}
		};
		
		DomainEvents.RegisterDomainEventHandler<HardwareBackEvent>(evt =>
		{
			this.HandleHardwareBack();
		});

		_initialized = true;
		
		// OnEnable runs before Start on first activation and returns early because the services
		// are not yet fetched. Calling it here performs the refresh and cropper hiding that it
		// skipped.
		OnEnable();
	}

    protected override void OnEnable ()
    {
        base.OnEnable();

		if (!_initialized)
		{
			return;
		}
		
        this.Refresh();

        this.cropper.gameObject.SetActive(false);
    }

	public void Refresh()
	{
        this.RaisePropertyChanged("AllowSave", AllowSave);
        this.RaisePropertyChanged("Items", Items);
        this.RaisePropertyChanged("HeaderText", HeaderText);
    }
	
	public void ExitCropperEntirely()
	{
        this.cropper.gameObject.SetActive(false);

	    // From Cropping, the loop steps to Photos and then to Albums; the extra call after the
	    // loop pops the picker off the root view stack.
	    while (this._mode != Mode.Albums)
	    {
	        this.ExitSettings();
	    }

	    this.ExitSettings();
    }
	
    public void ExitSettings()
    {
        if (_mode == Mode.Albums)
        {
            _rootViewStack.Pop(null);
        }
        else if (_mode == Mode.Photos)
        {
            this.SetSelectedAlbum(null);
        }
        else if (_mode == Mode.Cropping)
        {
            this.cropper.gameObject.SetActive(false);
            // Re-selecting the same album switches _mode back to Photos and refreshes the list.
            this.SetSelectedAlbum(this._selectedAlbum);
        }
    }
    
    public void CropPhoto(FacebookAlbumResponseDtos.FacebookPhotoDto photo)
    {
        // The call is ignored outside the photo list, so Cropping can only be entered from Photos.
        if (_mode != Mode.Photos)
        {
            return;
        }

        this._mode = Mode.Cropping;

        this.cropper.gameObject.SetActive(true);
        this.cropper.SetPhoto(photo);
    }

    public void SaveSettings()
    {
        
    }

    public bool AllowSave { get { return false; } }

	public IEnumerable<object> Items
	{
		get
		{
			switch (_mode)
			{
				case Mode.Albums:
					// Both lists show the newest entries first, and elements are boxed to object
					// so one property serves either mode. Cropping shows no items.
					return _facebookManager.FacebookAlbumData.data.NullSafeEnumerable()
						.OrderByDescending(album => album.UpdatedTime)
						.Select((album) => (object)album);
				case Mode.Photos:
					return this._selectedAlbum.photos.data.NullSafeEnumerable()
						.OrderByDescending(photo => photo.CreatedTime)
						.Select((photo) => (object)photo);
				default:
					return Enumerable.Empty<object>();
			}
		}
	}

    public void SetSelectedAlbum(FacebookAlbumResponseDtos.FacebookAlbumDto album)
    {
        this._selectedAlbum = album;
        this._mode = album == null ? Mode.Albums : Mode.Photos;
        
        this.Refresh();
    }

    public string HeaderText
    {
        get
        {
            switch (this._mode)
            {
                case Mode.Albums:
                    return LocalizationManager.GetString("SelectAlbumHeader", "Select an Album",
                        "Shown when user is selecting a Facebook Album to find a profile picture.");
                case Mode.Photos:
                    return LocalizationManager.GetString("SelectPhotoHeader", "Select a Photo",
                        "Shown when user is selecting a Facebook Photo to find a profile picture.");
                default:
                    return string.Empty;
            }
        }
    }

    public void SaveCrop()
    {
        var popup =
            new IndeterminateOperationPopup(LocalizationManager.GetString("UploadingPicturePopup",
                "Uploading Image...",
                "Shown when the user is uploading a cropped photo."));

        // The crop is read now, before the download, so later drags do not change what gets
        // uploaded.
        var cropResult = this.cropper.CropInfo;
        StartCoroutine(CommonServiceFactory.GetService<TextureManager>().DownloadReadableTemporaryTexture(
            cropResult.url, (trueTexture) =>
            {
                var userId = ((UserDto)CommonServiceFactory.GetService<UserService>().User).Id;

                // Correct the crop for the true resolution texture.
                var tempTexture = new Texture2D((int)cropResult.pixelCropRect.width, (int)cropResult.pixelCropRect.height);

                tempTexture.name = "FacebookPhotoCrop";

                // Adding half the texture size to the center-relative crop position and
                // subtracting half the crop size gives the bottom-left corner. Example: center
                // (50, 0) and size 600 on an 800x600 texture give x = 50 + 400 - 300 = 150 and y =
                // 0 + 300 - 300 = 0.
                var x = (int)(cropResult.pixelCropRect.x) + (trueTexture.width / 2) - (tempTexture.width / 2);
                var y = (int)(cropResult.pixelCropRect.y) + (trueTexture.height / 2) - (tempTexture.height / 2);
                
                var pixels = trueTexture.GetPixels(x, y, tempTexture.width, tempTexture.height);
                tempTexture.SetPixels(0, 0, tempTexture.width, tempTexture.height, pixels);
                // Apply commits the copied pixels to the texture before it is sent or displayed.
                tempTexture.Apply();

                var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>()
                    .UpdateProfilePicture(userId, tempTexture, (response) =>
                {
                    popup.ReleaseReservation();

                    // On failure the user sees an alert and the new texture is destroyed; on
                    // success it becomes the temporary profile texture and the picker closes.
                    if (response.Error != null)
                    {
                       DomainEvents.Raise<AlertEvent>(new AlertEvent()
                        {
                            Title = LocalizationManager.GetString("CannotUpdatePictureErrorTitle",
                                "Sorry!",
                                "Shown when the user fails to upload their photo"),
                            Message = LocalizationManager.GetString("CannotUpdatePictureErrorMessage",
                                "We cannot upload your " +
                                "image at this time. Please try again later.",
                                "Shown when the user fails to upload their photo")
                        });
                        Destroy(tempTexture);
                    }
                    else
                    {
                        DynamicImages.PlayerTempProfileTexture = tempTexture;
                        ExitCropperEntirely();
                    }
                });
                
                NetworkService.QueueNetworkRequest(request);
        }));
    }
}
