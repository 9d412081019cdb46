/*
 * Displays one cell of a photo picker that holds either an album or a single photo, depending on
 * which DTO type SetData receives. SetData stores the data, and Refresh loads the image and raises
 * the text properties. FetchImage resolves a picture URL and shows the default sprite until a
 * TextureManager coroutine's callback swaps in the loaded one. Start fetches the shared
 * FacebookPhotoSelectViewModel, and ItemSelected forwards a tap to it: an album is opened, and a
 * photo is sent to cropping.
 */
using System;
using System.Linq;
using Dice.Client;
using RentaFen;
using UnityEngine;
using TorneVik.Common;

public class FacebookAlbumCellViewModel : ViewModel
{
	[SerializeField]
	private Sprite _defaultImage;

	private FacebookAlbumResponseDtos.FacebookAlbumDto _albumData;

	private FacebookAlbumResponseDtos.FacebookPhotoDto _photoData;

	private FacebookPhotoSelectViewModel _parentViewModel;

	private Sprite _coverImage;

	private bool _isLoadingImage;

	public FacebookAlbumCellViewModel()
	{
	}

	protected virtual void OnLoaded()
	{
		// Makes this cell reachable through CommonServiceFactory by its own type.
		CommonServiceFactory.Register<FacebookAlbumCellViewModel>(this);
	}

	protected override void Start()
	{
		base.Start();
		// _parentViewModel is set only here, so ItemSelected relies on Start having run first.
		this._parentViewModel = CommonServiceFactory.GetService<FacebookPhotoSelectViewModel>();
	}

	[SupportedDataTypes(new Type[]
	{
		typeof(FacebookAlbumResponseDtos.FacebookAlbumDto),
		typeof(FacebookAlbumResponseDtos.FacebookPhotoDto)
	})]
	public override void SetData(object data)
	{
		// For either supported type, the as casts leave exactly one of the two fields set; IsAlbum
		// is decided by _albumData alone.
		this._albumData = (data as FacebookAlbumResponseDtos.FacebookAlbumDto);
		this._photoData = (data as FacebookAlbumResponseDtos.FacebookPhotoDto);
		this.Refresh();
	}

	public void Refresh()
	{
		this.FetchImage();
		this.RaisePropertyChanged("AlbumName", this.AlbumName);
		this.RaisePropertyChanged("AlbumCount", this.AlbumCount);
		this.RaisePropertyChanged("IsAlbum", this.IsAlbum);
	}

	public string AlbumName
	{
		get
		{
			return (!this.IsAlbum) ? string.Empty : this._albumData.name;
		}
	}

	public int AlbumCount
	{
		get
		{
			return (!this.IsAlbum) ? 0 : this._albumData.count;
		}
	}

	public Sprite Image
	{
		get
		{
			return this._coverImage;
		}
	}

	public void ItemSelected()
	{
		// Taps are ignored while an image coroutine is still pending.
		if (this.IsLoading)
		{
			return;
		}
		if (this.IsAlbum)
		{
			this._parentViewModel.SetSelectedAlbum(this._albumData);
		}
		else
		{
			this._parentViewModel.CropPhoto(this._photoData);
		}
	}

	private void FetchImage()
	{
		this.IsLoading = true;
		string uri = null;
		if (this.IsAlbum)
		{
			// The cover is looked up by id among the album's embedded photos. With no photos list,
			// no cover_photo or no matching id, uri stays null.
			FacebookAlbumResponseDtos.FacebookPhotoDto facebookPhotoDto = (this._albumData.photos == null || this._albumData.cover_photo == null) ? null : (from photo in this._albumData.photos.data.NullSafeEnumerable<FacebookAlbumResponseDtos.FacebookPhotoDto>()
			where photo.id == this._albumData.cover_photo.id
			select photo).FirstOrDefault<FacebookAlbumResponseDtos.FacebookPhotoDto>();
			if (facebookPhotoDto != null)
			{
				uri = facebookPhotoDto.picture;
			}
		}
		else
		{
			uri = this._photoData.picture;
		}
		// A null uri shows the default image at once, and no download is started.
		if (uri == null)
		{
			this._coverImage = this._defaultImage;
			this.RaisePropertyChanged("Image", this.Image);
		}
		// An inactive GameObject cannot start a coroutine, so the load is skipped and the loading
		// flag is cleared. Without a null uri, the image keeps whatever sprite it had before.
		if (!base.gameObject.activeInHierarchy || uri == null)
		{
			this.IsLoading = false;
		}
		else
		{
			TextureManager service = CommonServiceFactory.GetService<TextureManager>();
			this._coverImage = this._defaultImage;
			this.RaisePropertyChanged("IsLoading", this.IsLoading);
			this.RaisePropertyChanged("Image", this.Image);
			this._coverImage = this._defaultImage;
			// The callback runs when TextureManager finishes; it clears the loading flag and
			// replaces the placeholder with the loaded sprite.
			base.StartCoroutine(service.GetSprite(uri, delegate(Sprite texture)
			{
				this.IsLoading = false;
				this._coverImage = texture;
				this.RaisePropertyChanged("Image", this.Image);
				this.RaisePropertyChanged("IsLoading", this.IsLoading);
			}));
		}
	}

	public bool IsAlbum
	{
		get
		{
			return this._albumData != null;
		}
	}

	public bool IsLoading
	{
		get
		{
			return this._isLoadingImage;
		}
		set
		{
			// This setter raises the change under the name "IsLoadingImage". On the download path,
			// FetchImage raises "IsLoading" itself.
			this._isLoadingImage = value;
			this.RaisePropertyChanged("IsLoadingImage", this._isLoadingImage);
		}
	}
}
