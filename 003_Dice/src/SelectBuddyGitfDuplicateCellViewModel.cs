/*
 * Shows one buddy row in the gift-duplicate buddy picker, backed by a
 * SelectGiftDuplicateBuddyCellChallengeModel. SetData accepts the model only while the shared
 * SelectBuddiesChallengeManager is in gifting mode. It then refreshes the picture, frame,
 * games-played text and dice; the sprites arrive through asynchronous callbacks that raise
 * property changes. SelectBuddy copies the chosen buddy and the row's current sprites into the
 * manager, tells the gift-duplicate view it is being returned to, and closes the picker.
 */
using Dice.Client;
using Dice.Client.Modules.Game;
using RentaFen;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common.GiftingGame;

public class SelectBuddyGitfDuplicateCellViewModel : SelectBuddyCellViewModel
{
	public SelectBuddyGitfDuplicateCellViewModel()
	{
	}

	private void RefreshData()
	{
		this.UpdateBuddyPicture();
		this.UpdateBuddyVanityFrame();
		this.UpdateGamesPlayed();
		this.UpdateBuddyVanityDice();
	}

	public override void SetData(object data)
	{
		base.SetData(data);
		// Data that arrives outside gifting mode still reaches base.SetData, but this cell keeps
		// its previous _data.
		if (data != null && this._selectBuddiesChallengeManager.IsGiftingGame)
		{
			this._data = (SelectGiftDuplicateBuddyCellChallengeModel)data;
			// The count is reset before RefreshData, so a buddy without User data shows "0"
			// instead of an older value. UpdateGamesPlayed overwrites it only when User is
			// present.
			this._gamesPlayed = "0";
			this.RefreshData();
		}
	}

	public override void SelectBuddy()
	{
		this._selectBuddiesChallengeManager.IsFeelLucky = false;
		if (this._selectBuddiesChallengeManager != null)
		{
			this._selectBuddiesChallengeManager.BuddySelected = true;
			if (this._data != null)
			{
				// The sprites handed over are whatever BuddyPicture and BuddyVanityFrame hold at
				// tap time. If a download is still running, that can be the default picture.
				this._selectBuddiesChallengeManager.LastSelectedFriendProfilePicture = this.BuddyPicture;
				this._selectBuddiesChallengeManager.LastSelectedFriendFramePicture = this.BuddyVanityFrame;
				this._selectBuddiesChallengeManager.GiftDuplicateBuddySelectedInList = this._data.buddy;
				this.OpenRChallengeGiftDuplicate();
			}
		}
	}

	protected override void UpdateBuddyVanityFrame()
	{
		if (this._data != null && this._data.buddy != null && this._data.buddy.User != null)
		{
			// The callback stores whatever sprite it receives, including null, and then raises
			// BuddyVanityFrame.
			CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(this._data.buddy.User.EquippedVanityItems, delegate(Sprite texture)
			{
				this._buddyVanityFrame = texture;
				this.RaisePropertyChanged("BuddyVanityFrame", this._buddyVanityFrame);
			});
		}
	}

	protected override void UpdateBuddyVanityDice()
	{
		if (this._data != null && this._data.buddy != null && this._data.buddy.User != null)
		{
			CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(this._data.buddy.User.EquippedVanityItems.GetCommodityKeyForVanityDice(), delegate(Sprite texture)
			{
				this._vanityDicePicture = texture;
				this.RaisePropertyChanged("VanityDicePicture", this._vanityDicePicture);
			});
		}
	}

	protected override void UpdateBuddyPicture()
	{
		TextureManager service = CommonServiceFactory.GetService<TextureManager>();
		StaticImages service2 = CommonServiceFactory.GetService<StaticImages>();
		// The previously downloaded texture is released before it is replaced. The shared default
		// sprite from StaticImages is excluded from the release.
		if (this._buddyPicture != null && this._buddyPicture != service2.DefaultProfilePictureSprite)
		{
			service.ReleaseTexture(this._buddyPicture.texture);
		}
		if (this._data != null)
		{
			// The default picture shows until the download callback replaces it. It stays if the
			// buddy has no User, the GameObject is inactive or the small picture URL is empty.
			this._buddyPicture = service2.DefaultProfilePictureSprite;
			if (this._data.buddy != null && this._data.buddy.User != null && base.gameObject.activeInHierarchy && !string.IsNullOrEmpty(this._data.buddy.User.UserPicture.Small))
			{
				base.StartCoroutine(service.GetSprite(this._data.buddy.User.UserPicture.Small, delegate(Sprite texture)
				{
					this._buddyPicture = texture;
					this.RaisePropertyChanged("BuddyPicture", this._buddyPicture);
				}));
			}
		}
	}

	private void UpdateGamesPlayed()
	{
		if (this._data != null && this._data.buddy != null && this._data.buddy.User != null)
		{
			this._gamesPlayed = this._data.buddy.GamesPlayed.ToString();
		}
	}

	private void OpenRChallengeGiftDuplicate()
	{
		// The gift-duplicate view is notified before this picker transitions out.
		CommonServiceFactory.GetService<Views>().RChallengeGiftDuplicateViewModel.OnComingBack();
		CommonServiceFactory.GetService<Views>().SelectBuddyGiftDuplicateView.TransitionOut(false);
	}

	public string GamesPlayed
	{
		get
		{
			return this._gamesPlayed;
		}
	}

	public string BuddyName
	{
		get
		{
			return (this._data == null || this._data.buddy == null || this._data.buddy.User == null) ? string.Empty : this._data.buddy.User.Name;
		}
	}

	private SelectGiftDuplicateBuddyCellChallengeModel _data;

	private string _gamesPlayed;
}
