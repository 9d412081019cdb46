/*
 * Shows one opponent row in the PvP wagering buddy picker, backed by a
 * SelectBuddyCellPVPWageringModel. SetData accepts the model only when the shared
 * SelectBuddiesChallengeManager is not in gifting mode. It then loads the picture, vanity frame
 * and dice thumbnail asynchronously and computes the games-played text and whether a challenge is
 * already pending. Each sprite callback raises its own property change, so the row redraws as each
 * download finishes. SelectBuddy records the chosen buddy and its current sprites on the manager
 * and closes the picker.
 */
using System;
using Dice.Client;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using RentaFen;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class SelectBuddyPVPWageringCellViewModel : SelectBuddyCellViewModel
{
	public SelectBuddyPVPWageringCellViewModel()
	{
	}

	private void RefreshData()
	{
		this.UpdateBuddyPicture();
		this.UpdateBuddyVanityFrame();
		this.UpdateBuddyVanityDice();
		this.UpdateGamesPlayed();
		this.UpdateChallengePending();
	}

	public override void SetData(object data)
	{
		base.SetData(data);
		// In gifting mode the data is ignored. RefreshData runs only with a PvP model, which
		// UpdateChallengePending then reads through _data.buddy.
		if (data != null && !this._selectBuddiesChallengeManager.IsGiftingGame)
		{
			this._data = (SelectBuddyCellPVPWageringModel)data;
			this.RefreshData();
		}
	}

	public void SelectRandomBuddy()
	{
		// This only flags the manager. The picker's SelectRandomBuddy additionally clears the
		// opponent and closes the view.
		this._selectBuddiesChallengeManager.IsFeelLucky = true;
	}

	public override void SelectBuddy()
	{
		this._selectBuddiesChallengeManager.IsFeelLucky = false;
		if (this._selectBuddiesChallengeManager != null)
		{
			this._selectBuddiesChallengeManager.BuddySelected = true;
			if (this._data != null)
			{
				this._selectBuddiesChallengeManager.LastSelectedFriendProfilePicture = this.BuddyPicture;
				this._selectBuddiesChallengeManager.LastSelectedFriendFramePicture = this.BuddyVanityFrame;
				this._selectBuddiesChallengeManager.PVPWageringBuddySelectedInList = this._data.buddy;
				this.OnCloseSelectPVPWageringBuddy();
			}
		}
	}

	protected override void UpdateBuddyVanityFrame()
	{
		if (this._data != null && this._data.buddy != null)
		{
			CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSprite(this._data.buddy.EquippedVanityItems, delegate(Sprite texture)
			{
				// When the loader returns null, the row falls back to the StaticImages default
				// frame.
				if (texture == null)
				{
					this._buddyVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
				}
				else
				{
					this._buddyVanityFrame = texture;
				}
				this.RaisePropertyChanged("BuddyVanityFrame", this._buddyVanityFrame);
			});
		}
	}

	protected override void UpdateBuddyVanityDice()
	{
		// Unlike the frame, the dice path checks EquippedVanityItems for null, because the
		// commodity key is read from it before the call.
		if (this._data != null && this._data.buddy != null && this._data.buddy.EquippedVanityItems != null)
		{
			string commodityKeyForVanityDice = this._data.buddy.EquippedVanityItems.GetCommodityKeyForVanityDice();
			CommonServiceFactory.GetService<CommodityAssetManager>().StartGetDiceThumbnailSprite(commodityKeyForVanityDice, delegate(Sprite texture)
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
		if (this._buddyPicture != null && this._buddyPicture != service2.DefaultProfilePictureSprite)
		{
			service.ReleaseTexture(this._buddyPicture.texture);
		}
		if (this._data != null)
		{
			this._buddyPicture = service2.DefaultProfilePictureSprite;
			// The default picture stays if the GameObject is inactive or PictureUrlSmall is empty.
			if (this._data.buddy != null && base.gameObject.activeInHierarchy && !string.IsNullOrEmpty(this._data.buddy.PictureUrlSmall))
			{
				base.StartCoroutine(service.GetSprite(this._data.buddy.PictureUrlSmall, delegate(Sprite texture)
				{
					this._buddyPicture = texture;
					this.RaisePropertyChanged("BuddyPicture", this._buddyPicture);
				}));
			}
		}
	}

	private void UpdateGamesPlayed()
	{
		if (this._data != null && this._data.buddy != null)
		{
			// For example, PvPWageringGamesPlayed 12 becomes "12", and with no buddy the text is
			// "0". The setter raises GamesPlayed only when the text actually changes.
			this.GamesPlayed = this._data.buddy.PvPWageringGamesPlayed.ToString();
		}
		else
		{
			this.GamesPlayed = "0";
		}
	}

	private void OnCloseSelectPVPWageringBuddy()
	{
		CommonServiceFactory.GetService<Views>().SelectBuddyPVPWageringView.TransitionOut(false);
	}

	/// <summary>
	/// Marks the row pending when a game in Join status exists against this buddy at the currently
	/// selected tier. It clears the flag first, and the loop stops at the first match.
	/// </summary>
	private void UpdateChallengePending()
	{
		GamesManager service = CommonServiceFactory.GetService<GamesManager>();
		PVPWageringManager service2 = CommonServiceFactory.GetService<PVPWageringManager>();
		this.IsChallengePending = false;
		foreach (GameInfoDto gameInfoDto in service.GameSummaries)
		{
			if (gameInfoDto.PvPWageringTier != null && gameInfoDto.Status.Equals(GameStatus.Join))
			{
				PlayerInfoDto opponentPlayerInfo = gameInfoDto.GetOpponentPlayerInfo();
				// Both the opponent's UserId and the game's tier key must match. A Join game
				// against this buddy at another tier leaves the flag false.
				if (opponentPlayerInfo.UserId.Equals(this._data.buddy.Id) && gameInfoDto.PvPWageringTier.TierKey.Equals(service2.SelectedTier.TierKey))
				{
					this.IsChallengePending = true;
					break;
				}
			}
		}
	}

	public string BuddyName
	{
		get
		{
			return (this._data == null || this._data.buddy == null) ? string.Empty : this._data.buddy.Name;
		}
	}

	public string GamesPlayed
	{
		get
		{
			return this._gamesPlayed;
		}
		set
		{
			// _gamesPlayed starts as string.Empty rather than null, so Equals can be called on the
			// first assignment.
			if (!this._gamesPlayed.Equals(value))
			{
				this._gamesPlayed = value;
				this.RaisePropertyChanged("GamesPlayed", this.GamesPlayed);
			}
		}
	}

	public bool IsChallengePending
	{
		get
		{
			return this._isChallengePending;
		}
		set
		{
			// A notification is raised only when the value actually flips.
			if (value != this._isChallengePending)
			{
				this._isChallengePending = value;
				this.RaisePropertyChanged("IsChallengePending", this.IsChallengePending);
			}
		}
	}

	public string SelectOpponentSubText
	{
		get
		{
			// The pending notice replaces the games-played label whenever IsChallengePending is
			// true.
			if (this.IsChallengePending)
			{
				return LocalizationManager.GetString("ChallengePending", "Challenge pending...", "shown when trying to select an opponent agaisnt which a challenge has already been requested");
			}
			return LocalizationManager.GetString("PVPWageringGamesPlayed", "Games played:", "Label on buddy cell when selecting friend for pvp game");
		}
	}

	private SelectBuddyCellPVPWageringModel _data;

	private bool _isChallengePending;

	private string _gamesPlayed = string.Empty;
}
