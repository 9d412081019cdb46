/*
 * View model for the create-game menu. It exposes bindable state, such as the searching flag, the
 * ranked cost and prize texts, season availability and the Facebook cell subtitle, along with one
 * handler per menu entry that either pushes another view onto the RootViewStack or starts a game.
 * Most entry handlers return early until the find-a-buddy new-user flow reports finished.
 * PlayWithNewBuddy instead runs a first random game inside that flow and then marks it complete.
 * OnLoaded registers this instance with Views and subscribes to deep links, and OnEnable re-raises
 * the externally driven properties and restarts the subtitle rotation coroutine.
 */
using System;
using System.Collections;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class CreateGameViewModel : ViewModel
{
	/// <summary>
	/// Backing field for IsSearching; PlayWithNewBuddy sets it true before a random-game request
	/// and false in that request's callback.
	/// </summary>
	private bool _isSearching;
	/// <summary>
	/// Keeps a game returned by CreateRandomGame only when no PVP board view was available to show
	/// it; it is cleared as soon as the board receives the game.
	/// </summary>
	private Game _createdGame;

	/// <summary>
	/// Text written by the rotation coroutine; the FacebookCellSubtitle getter ignores it once
	/// Facebook is connected.
	/// </summary>
	private string _facebookCellSubtitle;

	/// <summary>
	/// Handle of the rotation coroutine, passed by ref to StartOrRestartCoroutine on every
	/// OnEnable.
	/// </summary>
	private Coroutine _facebookCellSubtitleRoutine;

	public bool IsSearching
	{
		get
		{
			return this._isSearching;
		}
		set
		{
			this._isSearching = value;
			this.RaisePropertyChanged("IsSearching", this.IsSearching);
		}
	}

	/// <summary>
	/// Set to true in OnLoaded.
	/// </summary>
	public bool CanNavigate { get; set; }

	public Game CreatedGame
	{
		get
		{
			return this._createdGame;
		}
	}

	public override void HandleSegueComplete()
	{
		base.HandleSegueComplete();
		// The tutorial steps run only while this view is active, and the first-time-user check
		// runs only after the find-a-buddy tutorial reports finished.
		if (base.isActiveAndEnabled)
		{
			NewUserExperienceManager.StartFindaBuddyNUX();
			NewUserExperienceManager.HideIfViewNotActive(this);
			if (NewUserExperienceManager.HasFinishedFindaBuddyNUX)
			{
				CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.OnCreateGameViewSegueComplete);
			}
		}
		// Child objects are notified whether or not this view is active; DontRequireReceiver stops
		// Unity from reporting an error when no child defines HandleParentSegueComplete.
		base.BroadcastMessage("HandleParentSegueComplete", SendMessageOptions.DontRequireReceiver);
	}

	protected override void Start()
	{
		// On a "SeasonsUpdated" notification from the ranked manager, this raises a change with a
		// null name and value rather than naming the ranked properties one by one.
		CommonServiceFactory.GetService<RankedPlayManager>().OnPropertyChanged += delegate(string propertyName)
		{
			if (propertyName == "SeasonsUpdated")
			{
				this.RaisePropertyChanged(null, null);
			}
		};
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// These three values depend on outside state (AppConfig, the Facebook connection and the
		// ranked season) that can change while the view is disabled.
		this.RaisePropertyChanged("PromotedBuddiesActivated", this.PromotedBuddiesActivated);
		this.RaisePropertyChanged("FacebookCellSubtitle", this.FacebookCellSubtitle);
		this.RaisePropertyChanged("HasActiveSeason", this.HasActiveSeason);
		this.StartOrRestartCoroutine(ref this._facebookCellSubtitleRoutine, this.CycleFacebookCellSubtitles());
	}

	/// <summary>
	/// Rotates three localized subtitles every 4 seconds, a 12-second cycle, while Facebook is not
	/// connected. The connection is checked only at the top of each cycle, so a connection made
	/// mid-cycle lets the remaining steps still run, although the getter already returns the
	/// friend-count text by then.
	/// </summary>
	private IEnumerator CycleFacebookCellSubtitles()
	{
		FacebookManager fbManager = CommonServiceFactory.GetService<FacebookManager>();
		while (!fbManager.IsConnected)
		{
			this.FacebookCellSubtitle = LocalizationManager.GetString("NewGameCell.FacebookPlayBuddies", "Play with your buddies", "One of the subtitles on the Facebook cell in the create game menu");
			yield return new WaitForSeconds(4f);
			this.FacebookCellSubtitle = LocalizationManager.GetString("NewGameCell.NewGameCell.FacebookExclusiveDice", "Get Exclusive Facebook Dice", "One of the subtitles on the Facebook cell in the create game menu");
			yield return new WaitForSeconds(4f);
			this.FacebookCellSubtitle = LocalizationManager.GetString("NewGameCell.NewGameCell.FacebookExclusiveFrame", "Show off with a Facebook Frame", "One of the subtitles on the Facebook cell in the create game menu");
			yield return new WaitForSeconds(4f);
		}
		// After the loop exits, the getter yields the connected text, so raising here replaces the
		// last rotating subtitle on screen.
		this.RaisePropertyChanged("FacebookCellSubtitle", this.FacebookCellSubtitle);
	}

	public void OnLoaded()
	{
		CanNavigate = true;
		CommonServiceFactory.GetService<Views>().CreateGameView = this;
	    DomainEvents.RegisterDomainEventHandler((DeepLinkRequestedEvent evt) =>
	        {
	            // The path comparison ignores case, so a path of "/Challenge/Open" also matches.
	            // The host must be exactly "game".
	            if (evt.Uri.Host == "game" &&
	                evt.Uri.AbsolutePath.Equals("/challenge/open", StringComparison.InvariantCultureIgnoreCase))
	            {
	                CommonServiceFactory.GetService<RootViewStack>().Push(this, false, true);
	            }
	         });
	}

	public void PlayWithFacebookFriend()
	{
		if (!NewUserExperienceManager.HasFinishedFindaBuddyNUX)
		{
			return;
		}
		RematchBuddyViewModel rematchBuddyView = CommonServiceFactory.GetService<Views>().RematchBuddyView;
		// The flag is set before the push because the same RematchBuddyView instance is also
		// pushed by PlayRematch with false.
		rematchBuddyView.SetFacebookOnly(true);
		CommonServiceFactory.GetService<RootViewStack>().Push(rematchBuddyView, false, true);
	}

	public void PlayWithNewBuddy()
	{
		// A single popup is built before either branch, and each branch's callback releases its
		// reservation when the request completes.
		IndeterminateOperationPopup indeterminateOperationPopup = new IndeterminateOperationPopup(LocalizationManager.GetString("SearchingBuddyUsername", "Searching...", "Shown in indeterminate progress spinner popup while searching for an opponent by username"));
		// Tutorial branch: the first game passes true for both flags in place of
		// AppConfig.PreferBots and false. The tutorial is marked complete right after the request
		// is queued, before the callback runs.
		if (!NewUserExperienceManager.HasFinishedFindaBuddyNUX)
		{
			this.IsSearching = true;
			CommonServiceFactory.GetService<GamesManager>().CreateRandomGame(StartContext.PlayButton, true, true, delegate(Error err, Game newGame)
			{
				indeterminateOperationPopup.ReleaseReservation();
				this.IsSearching = false;
				// With no game returned, the callback only clears the popup and the searching
				// state.
				if (newGame != null)
				{
					this._createdGame = newGame;
					PVPGameBoardViewModel pvpgameBoardView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
					if (pvpgameBoardView != null)
					{
						pvpgameBoardView.Game = newGame;
						pvpgameBoardView.Show(false);
						// The game is cleared once the board holds it; it remains in CreatedGame
						// only when PVPGameBoardView is null.
						this._createdGame = null;
					}
				}
			});
			NewUserExperienceManager.CompleteFindaBuddyNUX(true);
			return;
		}
		this.IsSearching = true;
		CommonServiceFactory.GetService<GamesManager>().CreateRandomGame(StartContext.PlayButton, AppConfig.PreferBots, false, delegate(Error err, Game newGame)
		{
			indeterminateOperationPopup.ReleaseReservation();
			this.IsSearching = false;
			if (newGame != null)
			{
				this._createdGame = newGame;
				PVPGameBoardViewModel pvpgameBoardView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
				if (pvpgameBoardView != null)
				{
					pvpgameBoardView.Game = newGame;
					pvpgameBoardView.Show(false);
					this._createdGame = null;
				}
			}
		});
	}

	public void PlayDiceDuel()
	{
		if (!NewUserExperienceManager.HasFinishedFindaBuddyNUX)
		{
			return;
		}
		RankedPlayManager service = CommonServiceFactory.GetService<RankedPlayManager>();
		// Without an active season, the tap does nothing.
		if (service.ActiveSeason != null)
		{
			service.CreateRankedGame(StartContext.CreateGameV2);
		}
	}

	public bool HasFreeRanked
	{
		get
		{
			RankedPlayManager service = CommonServiceFactory.GetService<RankedPlayManager>();
			// Returns false when there is no active season, even if the player data would
			// otherwise grant a free ante.
			return service.ActiveSeason != null && service.ActiveSeason.Player.HasFreeAnte;
		}
	}

	public string RankedCost
	{
		get
		{
			RankedPlayManager service = CommonServiceFactory.GetService<RankedPlayManager>();
			TorneVik.Dice.Common.RankedPlayTierModel tier = service.GetCurrentTier();
			// Returns null when there is no current tier or no ante cost. Otherwise the single
			// argument is the quantity concatenated with the commodity sprite text, so a quantity
			// of 50 gives "50" followed by the sprite markup.
			if (tier == null || tier.AnteCost == null)
			{
				return null;
			}
			var anteCost = tier.AnteCost;
			return LocalizationManager.GetString("RankedCostv2", "Ante ~ to start!", "Cost shown on ranked cell").LeanFormat(new object[]
			{
				anteCost.Quantity + CommodityStringHelper.GetSprite(anteCost.CommodityKey, null, null)
			});
		}
	}

	public string FreeDiceDuelText
	{
		get
		{
			string @string = LocalizationManager.GetString("FreeCaps", "FREE", "Shown as the cost on a button when the cost is free should be capitalized");
			return LocalizationManager.GetString("FreeRankedCostText", "Start a ~ Dice Duel", "Cost shown on ranked cell when free game available").LeanFormat(new object[]
			{
				CommodityStringHelper.FormatString(@string, true, false, false)
			});
		}
	}

	public string RankedPrize
	{
		get
		{
			RankedPlayManager service = CommonServiceFactory.GetService<RankedPlayManager>();
			TorneVik.Dice.Common.RankedPlayTierModel tier = service != null ? service.GetCurrentTier() : null;
			// Only the first win reward is shown. The result is null when the service or tier is
			// missing or when there are no rewards.
			if (service == null || tier == null || tier.WinRewards.Length == 0)
			{
				return null;
			}
			return LocalizationManager.GetString("RankedPrize", "Winner gets ~", "Prize shown on ranked cell").LeanFormat(new object[]
			{
				tier.WinRewards[0].Quantity + CommodityStringHelper.GetSprite(tier.WinRewards[0].CommodityKey, null, null)
			});
		}
	}

	public void PlayRematch()
	{
		if (!NewUserExperienceManager.HasFinishedFindaBuddyNUX)
		{
			return;
		}
		RematchBuddyViewModel rematchBuddyView = CommonServiceFactory.GetService<Views>().RematchBuddyView;
		rematchBuddyView.SetFacebookOnly(false);
		CommonServiceFactory.GetService<RootViewStack>().Push(rematchBuddyView, false, true);
	}

	public void PlayUsernameSearch()
	{
		if (!NewUserExperienceManager.HasFinishedFindaBuddyNUX)
		{
			return;
		}
		CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().SearchBuddyUsernameView, true, true);
	}

	public void PlayLocal()
	{
		if (!NewUserExperienceManager.HasFinishedFindaBuddyNUX)
		{
			return;
		}
		// The shared board is prepared for a local game and shown; nothing happens when no board
		// view exists.
		PVPGameBoardViewModel pvpgameBoardView = CommonServiceFactory.GetService<Views>().PVPGameBoardView;
		if (pvpgameBoardView != null)
		{
			pvpgameBoardView.PrepareLocalGame(false);
			pvpgameBoardView.Show(false);
		}
	}

	public bool PromotedBuddiesActivated
	{
		get
		{
			return AppConfig.PromotedBuddiesActivated;
		}
	}

	public void ActivatePromotedBuddies()
	{
		UserService service = CommonServiceFactory.GetService<UserService>();
		// Keeps the current user name and sends true in the fourth argument. On success the flag
		// is persisted in AppConfig and re-raised; on error an alert with an empty title is raised
		// and the flag is left unchanged.
		service.Update(service.User.Name, null, null, new bool?(true), delegate(Error error)
		{
			if (error == null)
			{
				AppConfig.PromotedBuddiesActivated = true;
				this.RaisePropertyChanged("PromotedBuddiesActivated", this.PromotedBuddiesActivated);
			}
			else
			{
				AlertEvent domainEvent = new AlertEvent
				{
					Title = string.Empty,
					Message = LocalizationManager.GetString("PromotedBuddiesActivationFailed", "Could not activate Promoted Buddies, try again in a moment", "This message is called when a user's attempt to activate Promoted Buddies Fails")
				};
				DomainEvents.Raise(domainEvent);
			}
		});
	}

	public bool HasActiveSeason
	{
		get
		{
			// Returns false during the find-a-buddy tutorial even when a season is active.
			return NewUserExperienceManager.HasFinishedFindaBuddyNUX && CommonServiceFactory.GetService<RankedPlayManager>().ActiveSeason != null;
		}
	}

	public string FacebookCellSubtitle
	{
		get
		{
			FacebookManager service = CommonServiceFactory.GetService<FacebookManager>();
			if (service.IsConnected)
			{
				// When connected, the result is built from the friend count, e.g. 12 gives "12
				// Buddies to play".
				return string.Format(LocalizationManager.GetString("FacebookButtonConnectedDesc2", "{0} Buddies to play", "Subtitle of the Facebook Button when connected."), service.TotalFriendCount);
			}
			return this._facebookCellSubtitle;
		}
		set
		{
			this._facebookCellSubtitle = value;
			this.RaisePropertyChanged("FacebookCellSubtitle", value);
		}
	}
}
