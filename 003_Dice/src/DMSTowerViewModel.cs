/*
 * Drives the screen for one tower of tiered master challenges. It holds the current TowerInfoModel
 * and exposes its status, timers, button text, theme colours and sprites as bindable properties,
 * with property-changed notifications and animator triggers for the bound UI. Setting Tower raises
 * NewTowerSetEvent and calls Refresh, which rebuilds the text settings, applies the theme now or
 * marks it dirty, and starts CoreographFocus to send a state to every tier and master cell.
 * OnEnable and HandleSegueComplete start DeferLoadDependentUpdates, which waits a few frames and,
 * only while this view is the current root view, starts the streak, timer, profile image, NUX and
 * FTUE work. Play requests go through IssueDMSChallenge, which either opens the game through
 * TowersManager or takes the pay-ahead route while the entry start time is still in the future.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.DiceMasters;
using TorneVik.Client.Services;
using Dice.Client.Modules.UI;
using RentaFen;
using TorneVik.Dice.Common;
using TorneVik.Common;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.DiceMasters;
using Dice.Client.Modules.Networking;

/// <summary>
/// ViewModel for our DiceMasters game.
/// </summary>
public class DMSTowerViewModel : ViewModel
{
    /// <summary>
    /// Class to compare 2 tier objects.
    /// </summary>
    public class TierComparer : IEqualityComparer<object>
	{
		/// <summary>
		/// Two nulls are equal and a single null is not. Two Tier objects are equal when their
		/// towers have the same Id and their Index values match, so a freshly built Tier matches
		/// the one it replaces. Any pair where either object is not a Tier compares unequal.
		/// </summary>
		public bool Equals(object x, object y)
		{
			if (x == null && y == null)
			{
				return true;
			}

			if (x == null || y == null)
			{
				return false;
			}

			var tier0 = x as Tier;
			var tier1 = y as Tier;

			if (tier0 != null && tier1 != null)
			{
                // Reads the Id through Tier.Tower, which the Tiers getter fills in on every Tier
                // it yields, so both sides reach the same kind of identifier.
                return (tier0.Tower.Tower.Id == tier1.Tower.Tower.Id) && (tier0.Index == tier1.Index);
			}

			return false;
		}

		/// <summary>
		/// Hashes the text made by joining the tower Id and the tier Index; for example, Id 12 with
		/// Index 3 hashes the string "123". Tiers that Equals treats as equal build the same string
		/// and so share a hash. Objects that are not Tiers, or Tiers with no Tower, use their own
		/// hash.
		/// </summary>
		public int GetHashCode(object obj)
		{
			var tier = obj as Tier;

			if (tier != null && tier.Tower != null)
			{
                return (string.Empty + tier.Tower.Tower.Id + string.Empty + tier.Index).GetHashCode();
			}

			return obj.GetHashCode();
		}
	}

    /// <summary>
    /// Raised by the Tower setter whenever a different tower instance is assigned, carrying the
    /// newly assigned tower.
    /// </summary>
    public class NewTowerSetEvent : IDomainEvent
    {
        public TowerInfoModel Tower { get; set; }
    }

    /// <summary>
    /// Raised one frame after CoreographFocus has sent a state for every tier and master cell.
    /// </summary>
    public class TowerViewReadyEvent : IDomainEvent
    {
        public TowerInfoModel Tower{ get; set; }
    }

    /// <summary>
    /// Bool to scroll this towers to supporting act if a game is in progress.
    /// </summary>
    [SerializeField]
    private bool _isStandardView;
    /// <summary>
    /// Corrents the status if a game is in progress, the supporting act will be updated.
    /// </summary>
    [SerializeField]
    private bool _shouldCoreographStatus;
	/// <summary>
	/// reference to the scroll rect, used by NUX
	/// </summary>
	[SerializeField]
	private ScrollRect _towerScrollRect;
    /// <summary>
    /// NUX image blockers for the DMS tower screen.
    /// </summary>
    [SerializeField]
    private ViewModel _DMSTowerNUXVM;
    /// <summary>
    /// image to block the tower when the game is loading.
    /// </summary>
    [SerializeField]
    private CanvasGroup _LoadingSplashCanvasGroup;

    /// <summary>
    /// Track if this view is loading.
    /// </summary>
    private bool _isLoading;
    /// <summary>
    /// Track if the theme and cells are loading.
    /// </summary>
    private bool _isLoadingThemeAndCells;
    /// <summary>
    /// Exposed through TiersComparer. The Tiers getter builds new Tier objects on every
    /// enumeration, so the binding needs this value-based comparison to pair old and new tiers
    /// instead of treating every tier as new.
    /// </summary>
    private TierComparer _tierComparer = new TierComparer();
    /// <summary>
    /// Tower details for model.
    /// </summary>
    private TowerInfoModel _tower;
    /// <summary>
    /// Track if theme needs updated
    /// </summary>
    private bool _isThemeDirty;
    /// <summary>
    /// Track if we are animating.
    /// </summary>
    private bool _isCoreographing;
    /// <summary>
    /// Kept so OnDestroy can unregister the layout handler that would otherwise keep calling into a
    /// destroyed view.
    /// </summary>
    private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;
    /// <summary>
    /// Set by FinishedScrollToMe and reset on every OnEnable; ShowNUXDeferred waits for it before
    /// starting the NUX.
    /// </summary>
    private bool _hasFinishedScrollToMe;
    /// <summary>
    /// Rebuilt from the tower in Refresh; ChallengeEndTimer uses its TowerTimerText in place of the
    /// localized label when it is not empty.
    /// </summary>
    private TowerSkinTextSettings _textSettings;
    /// <summary>
    /// True only while Blink deactivates and reactivates the object, so the OnEnable that Blink
    /// causes does not show the loading splash again.
    /// </summary>
    private bool _onEnableFromBlink;
    /// <summary>
    /// user profile picture
    /// </summary>
    private Sprite _profilePicture;
    /// <summary>
    /// equipped vanity frame for user profile picture
    /// </summary>
    private Sprite _equippedVanityFrame;
    /// <summary>
    /// Set only by ApplyTowerTheme. Until then it is null, so every colour property returns white
    /// and the gradient properties return null.
    /// </summary>
    private TowerSkinColorSettings _colorSettings;
    /// <summary>
    /// NUX cues
    /// </summary>
    private bool _showDMSTowerNUX;
    /// <summary>
    /// Image of the master of the first tier.
    /// </summary>
    private Sprite _dmsNUXMasterImage;
    /// <summary>
    /// Dialog for the NUX popups
    /// </summary>
    private string _dmsNUXPopupMessage = string.Empty;

    /// <summary>
    /// user profile picture
    /// </summary>
	public Sprite ProfilePicture
	{
		// The default sprite is filled in lazily, so bindings read a sprite even before
		// UpdateUserProfileImages has loaded the user's own picture.
		get
		{
			if (_profilePicture == null)
			{
                _profilePicture = CommonServiceFactory.GetService<StaticImages>().DefaultProfilePictureSprite;
			}

			return _profilePicture;
		}
	}

    /// <summary>
    /// equipped vanity frame for user profile picture
    /// </summary>
	public Sprite EquippedVanityFrame
	{
		get
		{
			return _equippedVanityFrame;
		}
	}

    /// <summary>
    /// Initial setup of view model bindings.
    /// </summary>
    protected override void Start()
    {
        // Only standard views listen for tower updates, root view changes, logins, layout changes
        // and scroll completion; the help-loaded handler further down is registered for every
        // view.
        base.Start();
		if(_isStandardView)
		{
			// register as domain event handler
			DomainEvents.RegisterDomainEventHandler<DomainEntityReceivedEvent<TowerInfoModel>>((evt) => 
				{
					// Updates are filtered to the tower already shown, matched by Id. When no
					// tower is set yet the event is ignored, so this handler never supplies the
					// first tower.
					if(_tower != null && evt.Entity.Tower.Id == _tower.Tower.Id)
					{
						// Goes through the setter, so NewTowerSetEvent and Refresh run when the
						// received entity is a different instance.
						Tower = evt.Entity;
                        if (CommonServiceFactory.ServiceExists<DMSHelpScreenViewModel>())
                        {
                            CommonServiceFactory.GetService<DMSHelpScreenViewModel>().UpdateTowerData(_tower);
                        }
					}
				});
			
			DomainEvents.RegisterDomainEventHandler<RootViewChangedEvent>((evt) => 
				{
					// Refreshes only when this view becomes the root view and is active, so views
					// hidden in the stack do no binding work.
					if(evt.NewView == this && isActiveAndEnabled)
					{
						Refresh();
					}
				});

			DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>((evt) => 
				{
					// After a login the tiers are cleared and sent again, then the view refreshes.
					RebuildTower();
				});

			_layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>((evt) => 
				{
					if(isActiveAndEnabled)
					{
						// Blink deactivates this object, and Unity stops coroutines owned by an
						// inactive object, so Blink runs on the application-wide coroutine host to
						// survive its own SetActive(false).
						MojoApplication.StartApplicationCoroutine(Blink());
					}
				});
            
            DomainEvents.RegisterDomainEventHandler<ScrollToMeFinishedEvent>((evt) => 
                {
                    // Scroll-finished events carry a tag; only the one tagged for this tower
                    // releases the wait in ShowNUXDeferred.
                    if(evt.eventTriggerTag == "DMSTower")
                    {
                        FinishedScrollToMe();
                    }
                });
        }
        
        DomainEvents.RegisterDomainEventHandler<DMSHelpLoadedEvent>((isReady) => 
            {
                // CanEnterHelp reads IsMenuReady from the help screen, so its binding is refreshed
                // each time help reports it has loaded; the event argument is not used.
                RaisePropertyChanged("CanEnterHelp", CanEnterHelp);
            });
    }
   
    /// <summary>
    /// Blink to disable/enable the tower for when the screen is changed.
    /// </summary>
    IEnumerator Blink()
    {
        // Turning the object off and on again a frame later runs OnDisable and OnEnable, which
        // reloads the view after a layout change. OnEnable runs inside SetActive(true) while the
        // flag is still set, which is how it knows to skip the splash.
        _onEnableFromBlink = true;
        gameObject.SetActive (false);
        yield return null;
        gameObject.SetActive (true);
        _onEnableFromBlink = false;
    }

    /// <summary>
    /// Whether the tower states are animated from the position at the start of the current game.
    /// </summary>
    /// <value><c>true</c> animates from the game's initial master position; otherwise, <c>false</c> shows the current status only.</value>
    public bool ShouldCoreographStatus
    {
        get
        {
            return _shouldCoreographStatus;
        }
        set
        {
           // Changing this does not rerun the animation; CoreographFocus reads it the next time it
           // starts.
           _shouldCoreographStatus = value;
        }
    }

    /// <summary>
    /// Sets up the tower
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
		// Cancels anything left running, such as an earlier DeferLoadDependentUpdates, before the
		// new deferred pass is started.
		StopAllCoroutines();
		StartCoroutine(DeferLoadDependentUpdates());
		// The loading splash is shown only on a real enable of the current root view; the cover is
		// cleared later through IsLoadingThemeAndCells at the end of DeferLoadDependentUpdates.
		if(!_onEnableFromBlink && CommonServiceFactory.GetService<RootViewStack>().Current == this)
		{
            IsLoadingThemeAndCells = true;
			if(_LoadingSplashCanvasGroup != null)
            {
                _LoadingSplashCanvasGroup.alpha = 1.0f;
                _LoadingSplashCanvasGroup.gameObject.SetActive(true);
            }
		}

		if(_towerScrollRect != null)
		{
			// Vertical scrolling stays locked until the tower NUX has been finished;
			// ShowNUXDeferred unlocks it once the user leaves the NUX.
			if(!NewUserExperienceManager.HasFinishedDMSTowerNUX)
			{
				_towerScrollRect.vertical = false;
			}
			else
			{
				_towerScrollRect.vertical = true;
			}
		}

        // Cleared so ShowNUXDeferred waits for a new scroll-finished event instead of reusing one
        // from an earlier visit.
        _hasFinishedScrollToMe = false;
	}

    /// <summary>
    /// Load Nux Master Image
    /// </summary>
    private void LoadNUXFirstMasterImage()
    {
		// Needs the first master of the tier at index 0; if any part of that chain is missing or
		// empty, neither the message nor the image changes.
		if (_tower != null && _tower.Tower != null && _tower.Tower.Tiers != null && _tower.Tower.Tiers.Length > 0 && _tower.Tower.Tiers[0].MasterChallenges != null 
            && _tower.Tower.Tiers[0].MasterChallenges.Length > 0 && _tower.Tower.Tiers[0].MasterChallenges[0].Master != null)
		{
            // The popup message is set from the master's name even when no avatar path exists, so
            // the text can appear without an image.
            DMSNUXPopupMessage = string.Format(LocalizationManager.GetString("NUXDMSTowerDialogMessage"), _tower.Tower.Tiers[0].MasterChallenges[0].Master.Name);
			var avatarPath = _tower.Tower.Tiers[0].MasterChallenges[0].Master.AvatarPathLarge;
			if (!string.IsNullOrEmpty(avatarPath))
			{
                CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(avatarPath, (texture) =>
				{
					// A failed load returns null and leaves the previous image in place.
					if(texture != null)
					{
						DMSNUXMasterImage = texture;
					}
				});
			}
		}
    }

   /// <summary>
    /// Update the streak info.
    /// </summary>
    IEnumerator UpdateStreakWhenReady()
    {
        // Waits, possibly for many frames, until the pre/post view model has registered itself as
        // a service.
        yield return new WaitUntil(() => { return CommonServiceFactory.ServiceExists<DMSPrePostViewModel>();});
        var vm = CommonServiceFactory.GetService<DMSPrePostViewModel>();
        // When that view model already holds data, the existing object is only pointed at this
        // tower and switched to the streak state; new data is passed through SetData only when
        // none exists yet.
        if(vm._data == null)
        {
            vm.SetData(new DMSPrePostViewModel.DMSPrePostDto(){ tower = _tower, state = DMSPrePostViewModel.DMSPrePostDto.DisplayState.StreakInfo});
        }
        else
        {
            vm._data.tower = _tower;
            vm._data.state = DMSPrePostViewModel.DMSPrePostDto.DisplayState.StreakInfo;
        }
        
        // StreakText, StreakPrizeBannerTexture and StreakLength forward to the pre/post view
        // model, so every binding is refreshed after its data changes.
        RaiseAllPropertiesChanged();
    }

    /// <summary>
    /// Update user profile images
    /// </summary>
    IEnumerator UpdateUserProfileImages()
    {
		// A default frame is shown first so the avatar has a frame while the equipped vanity items
		// are still loading.
		if (_equippedVanityFrame == null)
		{
            _equippedVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
			RaisePropertyChanged("EquippedVanityFrame", EquippedVanityFrame);
		}

		// The user record is read only after authentication reports it is ready to play.
		yield return new WaitWhile(() => { return !CommonServiceFactory.GetService<AuthenticationManager>().IsReadyToPlay; });
		UserService userService = CommonServiceFactory.GetService<UserService>(); 
		// With a large picture the sprite is loaded asynchronously; otherwise a default picture is
		// chosen from the user's Id and shown at once.
		if(userService.User.UserPicture != null && userService.User.UserPicture.Large != null)
		{
            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(userService.User.UserPicture.Large, true, (texture) =>
			{
				_profilePicture = texture;
				RaisePropertyChanged("ProfilePicture", ProfilePicture);
			});
		}
		else
		{
            _profilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(userService.User.Id);
			RaisePropertyChanged("ProfilePicture", ProfilePicture);
		}

		VanityItemManager vim = CommonServiceFactory.GetService<VanityItemManager>();
		// Polls once per frame until the vanity item manager has set the equipped items, since the
		// equipped frame key is only available after that.
		while (!vim.HasSetEquippedVanityItems) 
		{
			yield return null;
		}

		// Started on this component, so the lookup stops if the view is disabled before it
		// completes.
		StartCoroutine(vim.GetEquippedCommodityKeyFromDomain("VanityFrames", (string key) =>
			{
				CommonServiceFactory.GetService<VanityItemManager>().LoadVanityFrameSpriteFromCommodityKey(key, (texture) =>
				{
					_equippedVanityFrame = texture;
					RaisePropertyChanged("EquippedVanityFrame", EquippedVanityFrame);
				});
			}));
    }
    
    /// <summary>
    /// Performed when scrolls to something
    /// </summary>
    public void OnTowerPositionChanged()
    {
        // Called as the tower scrolls; it reruns the cell states only when a status exists and no
        // run is already in progress.
        if (_tower != null && _tower.Status != null && !_isCoreographing)
        {
            StartCoroutine(CoreographFocus());
        }
    }
    
	/// <summary>
    /// Resets coreograph
    /// </summary>
    void OnDisable()
    {
        // Disabling stops CoreographFocus part way through, before it clears the flag; without
        // this reset every later run would be skipped.
        _isCoreographing = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Only the layout handler is unregistered here, because it is the only handler whose
        // registration was stored.
        DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
    }
    
	/// <summary>
    /// Handles segue
    /// </summary>
    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();
        // A theme that was marked dirty while the view was inactive is applied now. The embedded
        // view always asks its parent for the tower, since it may not have one yet.
        if (!_isStandardView || (_tower != null && _isThemeDirty))
        {
			if(_isStandardView)
			{
				if (_tower != null && _isThemeDirty)
				{
					ApplyTowerTheme();
				}
			}
			else
			{
				// A non-standard view takes its tower from the parent view model's GameboardTower
				// value; a null result keeps whatever tower is already set.
				var tower = GetParentViewModelValue<TowerInfoModel>("GameboardTower", null);
				if(tower != null)
				{
					Tower = tower;
				}
			}
        }
        // Gives the dependent updates a second chance when the segue ends with this view on top.
        if (CommonServiceFactory.GetService<RootViewStack>().Current == this)
        {
            StartCoroutine(DeferLoadDependentUpdates());
        }
	}

	/// <summary>
	/// Wait for some time, then update everything. This is because some segue completed events don't always show up.
	/// </summary>
	IEnumerator DeferLoadDependentUpdates()
	{
        // Waits five frames so values set during the view change settle before the current view is
        // checked.
        for (int i = 0; i < 5; i++)
		{
			yield return null;
		}

		// Checked again after the wait, because the root view or this object's active state may
		// have changed in those frames.
		if (CommonServiceFactory.GetService<RootViewStack>().Current == this && isActiveAndEnabled)
        {
            StartCoroutine(UpdateStreakWhenReady());
            StartCoroutine(UpdateTimings());
            // The tower-dependent work needs a status, and it is skipped while a choreography run
            // is already going.
            if (_tower != null && _tower.Status != null && !_isCoreographing)
            {
                if(CommonServiceFactory.ServiceExists<DMSHelpScreenViewModel>())
                {
                    CommonServiceFactory.GetService<DMSHelpScreenViewModel>().UpdateTowerData(_tower);
                }

                LoadNUXFirstMasterImage();
                StartCoroutine(CoreographFocus());
                StartCoroutine(UpdateUserProfileImages());
                NewUserExperienceManager.LoadDMSTowerInfo(_tower);

            }
            
            // FTUE checks run only after the tower NUX is finished; otherwise the NUX is started
            // once scrolling ends.
            if(NewUserExperienceManager.HasFinishedDMSTowerNUX)
            {
				CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.DMSTowerView);
            }
            else
            {
                StartCoroutine(ShowNUXDeferred());
            }
        }
		
		// This tail runs whether or not the view was current: it waits a frame, then for any
		// transition to end, then a quarter second, before clearing the loading flag.
		yield return null;
		yield return new WaitWhile(() => { return IsTransitioning; });
		yield return new WaitForSeconds(0.25f);
        IsLoadingThemeAndCells = false;
	}

    /// <summary>
    /// Set a flag that the scrolling to me is finished 
    /// </summary>
    public void FinishedScrollToMe()
    {
        _hasFinishedScrollToMe = true;
    }

    /// <summary>
    /// Show NUX after scrolling finishes.
    /// </summary>
    IEnumerator ShowNUXDeferred()
    {
		// Scrolling is locked while waiting, so the user cannot move the tower before the NUX
		// appears.
		NewUserExperienceManager.DisableDMSTowerScrollRect();

        // Released by FinishedScrollToMe through the tagged scroll event; the extra frame lets
        // that scroll finish its layout.
        yield return new WaitWhile (() => { return !_hasFinishedScrollToMe; });	
        yield return null;

        RootViewStack rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
        // The NUX starts only if the user is still on this view; leaving during the scroll ends
        // the coroutine without showing it.
        if(rootViewStack.Current == this)
        {
            NewUserExperienceManager.StartDMSTowerNUX();
        
            // wait until we leave the view, or push a help view.
			yield return new WaitWhile(()=> {return rootViewStack.Current == this || rootViewStack.Current.GetType() == typeof(DMSHelpScreenViewModel);});
			// Reached when the root view becomes something other than this view or the help
			// screen, so opening help keeps the NUX showing.
			NewUserExperienceManager.HideDMSTowerNUX(true);
			// Gives back the scrolling that OnEnable and ShowNUXDeferred locked for the NUX.
			if(_towerScrollRect != null)
			{
				_towerScrollRect.enabled = true;
				_towerScrollRect.vertical = true;
			}
       }
    }

    /// <summary>
    /// Coreography supporting act animations.
    /// </summary>
    IEnumerator CoreographFocus()
    {
        // Set before the waits so OnTowerPositionChanged, Refresh and DeferLoadDependentUpdates do
        // not start a second run meanwhile.
        _isCoreographing = true;
        // Waits three frames so the tier cells created by the binding exist before triggers and
        // child lookups reach them.
        for(int i = 0; i < 3; i++)
        {
            yield return null;
        }

        var currentTierIndex = _tower.Status.TierIndex;
        var currentMasterIndex = _tower.Status.MasterChallengeIndex;
        var previousTierIndex = 0;
        var previousMasterIndex = 0;

        // With choreography on, the starting position comes from the parent's initial game
        // indices, defaulting to 0, so cells can animate from where the game began. Otherwise the
        // start equals the current position and every cell gets a settled state with no
        // transition.
        if(_shouldCoreographStatus)
        {
            previousTierIndex = GetParentViewModelValue("CurrentGameInitialMasterTierIndex", 0);
            previousMasterIndex = GetParentViewModelValue("CurrentGameInitialMasterIndex", 0);
        }
        else
        {
            //display what our information shows, current and complete
            previousTierIndex = currentTierIndex;
            previousMasterIndex = currentMasterIndex;
        }
        
        // Tier rule: below the current tier is Completed for the previous tier and
        // AlreadyCompleted otherwise; the current tier is AlreadyReached if it was also the
        // previous tier, else Reached. For example, previous tier 1 and current tier 2 give tier 0
        // AlreadyCompleted, tier 1 Completed, tier 2 Reached and tier 3 NotYetReached.
        for (int i = 0; i < _tower.Tower.Tiers.Length; ++i)
        {
            var tierState = DMSElementTarget.State.NotYetReached;
            if (currentTierIndex > i)
            {
                if(previousTierIndex == i)
                {
                    tierState = DMSElementTarget.State.Completed;
                }
                else
                {
                    tierState = DMSElementTarget.State.AlreadyCompleted;
                }
            }
            else if (currentTierIndex == i)
            {
                if (previousTierIndex == i)
                {
                    tierState = DMSElementTarget.State.AlreadyReached;
                }
                else
                {
                    tierState = DMSElementTarget.State.Reached;
                }
            }
            else if (currentTierIndex < i)
            {
                // A tier above the current one is Lost when the starting tier was at or above it.
                // For example, previous tier 3 and current tier 1 mark tiers 2 and 3 Lost.
                if(previousTierIndex >= i)
                {
                    tierState = DMSElementTarget.State.Lost;
                }
                else
                {
                    tierState = DMSElementTarget.State.NotYetReached;
                }
            }
            // A master index of -1 addresses the tier as a whole; its master cells follow in the
            // inner loop.
            RaiseTrigger("DMSElementState", new DMSElementTarget{ TargetTierIndex = i, TargetMasterIndex = -1, CurrentState = tierState });

            for (int j = 0; j < _tower.Tower.Tiers[i].MasterChallenges.Length; j++)
            {
                var masterState = DMSElementTarget.State.NotYetReached;

                // Within every Lost tier, only the master at the previous master index is marked
                // Lost, and the others show NotYetReached.
                if(tierState == DMSElementTarget.State.Lost)
                {
                    if(previousMasterIndex == j)
                    {
                        masterState = DMSElementTarget.State.Lost;
                    }
                    else
                    {
                        masterState = DMSElementTarget.State.NotYetReached;
                    }
                }
                else if(tierState == DMSElementTarget.State.AlreadyCompleted)
                {
                    masterState = DMSElementTarget.State.AlreadyCompleted;
                }
                else if(tierState == DMSElementTarget.State.Completed)
                {
                    if(previousMasterIndex == j)
                    {
                        masterState = DMSElementTarget.State.Completed;
                    }
                    else
                    {
                        masterState = DMSElementTarget.State.AlreadyCompleted;
                    }
                }
                else if(tierState == DMSElementTarget.State.NotYetReached)
                {
                    masterState = DMSElementTarget.State.NotYetReached;
                }
                else if(tierState == DMSElementTarget.State.AlreadyReached)
                {
                    // Same tier before and after, so masters are compared by index. For example,
                    // previous master 0 and current master 2 give master 0 Completed, master 1
                    // AlreadyCompleted, master 2 Reached and master 3 NotYetReached.
                    if(currentMasterIndex == j)
                    {
                        if(previousMasterIndex == j)
                        {
                            masterState = DMSElementTarget.State.AlreadyReached;
                        }
                        else
                        {
                            masterState = DMSElementTarget.State.Reached;
                        }
                    }
                    else if(currentMasterIndex < j)
                    {
                       if(previousMasterIndex == j)
                        {
                            masterState = DMSElementTarget.State.Lost;
                        }
                        else
                        {
                            masterState = DMSElementTarget.State.NotYetReached;
                        }
                    }
                    else if(currentMasterIndex > j)
                    {
                        if(previousMasterIndex == j)
                        {
                            masterState = DMSElementTarget.State.Completed;
                        }
                        else
                        {
                            masterState = DMSElementTarget.State.AlreadyCompleted;
                        }
                    }
                }
                else if(tierState == DMSElementTarget.State.Reached)
                {
                    // The tier was reached from another tier, so the current master is Reached
                    // unless the starting position was that exact cell.
                    if(currentMasterIndex == j)
                    {
                        if(previousTierIndex == i && previousMasterIndex == j)
                        {
                            masterState = DMSElementTarget.State.AlreadyReached;
                        }
                        else
                        {
                            masterState = DMSElementTarget.State.Reached;
                        }
                    }
                    else if(currentMasterIndex < j)
                    {
                        // Masters after the current one are Lost only when the start was at or
                        // above this tier and at or past this master. For example, previous tier 3
                        // master 2 and current tier 1 master 0 mark masters 1 and 2 of tier 1
                        // Lost.
                        if(previousTierIndex >= i && previousMasterIndex >= j)
                        {
                            masterState = DMSElementTarget.State.Lost;
                        }
                        else
                        {
                            masterState = DMSElementTarget.State.NotYetReached;
                        }
                    }
                    else if(currentMasterIndex > j)
                    {
                        // Masters before the current one are Completed when the start was in this
                        // tier or lower and on the same master index; all others are
                        // AlreadyCompleted.
                        if(previousTierIndex <= i && previousMasterIndex == j)
                        {
                            masterState = DMSElementTarget.State.Completed;
                        }
                        else
                        {
                            masterState = DMSElementTarget.State.AlreadyCompleted;
                        }
                    }
                }

                // Adjust the paying for a new master Animation based on this user's PayAheadCost.
                var dmsMasters = GetComponentsInChildren<DMSMasterCellViewModel> ();
                // Finds the child cell that matches the tower status position, meaning its tier
                // index and master index, rather than the cell for j.
                DMSMasterCellViewModel dmsMaster = null;
                foreach(var m in dmsMasters)
                {
                    if(m.MasterIndex == _tower.Status.MasterChallengeIndex && m.MasterTierIndex == _tower.Status.TierIndex)
                    {
                        dmsMaster = m;
                        break;
                    }
                }
                if(dmsMaster != null)
                {
                    var anim = dmsMaster.GetComponent<Animator> ();
                    if (anim != null)
                    {
                        // AlreadyReached or Lost sets PayAheadNecessary to the opposite of
                        // CanPlay, Reached always sets it, and any other state leaves the animator
                        // flag as it was.
                        if(masterState == DMSElementTarget.State.AlreadyReached || masterState == DMSElementTarget.State.Lost)
                        {
                            anim.SetBool ("PayAheadNecessary", !CanPlay);
                        }
                        else if(masterState == DMSElementTarget.State.Reached)
                        {
                            anim.SetBool ("PayAheadNecessary", true);
                        }
                    }
                }

                // Raised after the tier's own trigger, so each tier's state reaches the UI before
                // its masters' states.
                RaiseTrigger("DMSElementState", new DMSElementTarget{ TargetTierIndex = i, TargetMasterIndex = j, CurrentState = masterState });
            }
        }
        // Cleared before the last frame wait, so a new run can start while TowerViewReadyEvent is
        // still pending.
        _isCoreographing = false;
        
        yield return null;
        // inform supporting view that coreography is complete
        DomainEvents.Raise<TowerViewReadyEvent>(new TowerViewReadyEvent());
    }

    /// <summary>
    /// Animation for any master when completed an win from VS screen.
    /// </summary>
    public void OnAnyMasterCompletedAnimationFinished()
    {
        // Forwards the end of a master's completion animation to the bound UI as a trigger without
        // data.
        RaiseTrigger("OtherMasterCompletedFinished", null);
    }

    /// <summary>
    /// Update Remaining time of challenge.
    /// </summary>
    IEnumerator UpdateTimings()
    {
        while (true)
        {
            // Runs until the coroutine is stopped by a disable or by StopAllCoroutines in
            // OnEnable; each second the three time-dependent properties are recalculated and sent
            // again.
            yield return new WaitForSeconds(1f);
            RaisePropertyChanged("ChallengeEndTimer", ChallengeEndTimer);
            RaisePropertyChanged("ChallengeButtonText", ChallengeButtonText);
            RaisePropertyChanged("ChallengeButtonInteractive", ChallengeButtonInteractive);
        }
    }
    
    /// <summary>
    /// Registers this view and handles deep links that open a tower.
    /// </summary>
    void OnLoaded()
    {
		// Every instance registers itself as the tower view; only a standard view also registers
		// as the tower view model service and handles deep links.
		CommonServiceFactory.GetService<Views>().DMSTowerView = this;
		if(_isStandardView)
		{
			CommonServiceFactory.Register<DMSTowerViewModel>(this);
			DomainEvents.RegisterDomainEventHandler<DeepLinkRequestedEvent>((evt) =>
				{
					// Matches deep links with host "game" and the path "/dicemaster/open",
					// ignoring case in the path, and needs a "towerid" query value.
					if(evt.Uri.Host == "game" && evt.Uri.AbsolutePath.Equals("/dicemaster/open", StringComparison.InvariantCultureIgnoreCase))
					{
						string towerId = null;
						if(evt.QueryParameters.TryGetValue("towerid", out towerId))
						{
							var towersManager = CommonServiceFactory.GetService<TowersManager>();
							var rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
							// A cached tower is shown at once. Otherwise the towers are refreshed
							// and the lookup is tried once more, and nothing happens if the id is
							// still unknown.
							var tower = towersManager.GetTowerForId(towerId);
							if(tower != null)
							{
								Tower = tower;
								rootViewStack.Push(this, false, true);
							}
							else
							{
								towersManager.UpdateTowers(
									() =>
									{
										tower = towersManager.GetTowerForId(towerId);
										if(tower != null)
										{
											Tower = tower;
											rootViewStack.Push(this, false, true);
										}
									});
							}
						}
					}
				});
		}
	}
#region Tower Properties
	
    public bool IsExpired
    {
		get
		{
            // False when there is no tower or status, so the view is not treated as expired before
            // data arrives.
            return _tower != null && _tower.Status != null && _tower.Status.MasterChallengeStatus == MasterChallengeStatus.Expired;
		}
    }

    /// <summary>
    /// Local copy of a tower.
    /// </summary>
    public TowerInfoModel Tower
    {
        get { return _tower; }
        set
        {
            // Compared by reference, so assigning the same instance again does nothing; call
            // Refresh to redraw an object that was changed in place.
            if (_tower != value)
            {
                _tower = value;
                DomainEvents.Raise<NewTowerSetEvent>(new NewTowerSetEvent(){Tower = _tower});
                Refresh();
            }
        }
    }

    /// <summary>
    /// Refresh this view's data.
    /// </summary>
    public void Refresh()
    {
        RaisePropertyChanged(null, null);

        if (_tower != null)
        {
            // Text settings are rebuilt before the theme so ChallengeEndTimer uses the new tower's
            // label.
            _textSettings = new TowerSkinTextSettings(_tower);
            // The theme is applied at once only when the object is active in the hierarchy;
            // otherwise the dirty flag lets HandleSegueComplete apply it later.
            if (gameObject.activeInHierarchy)
            {
                ApplyTowerTheme();
            }
            else
            {
                _isThemeDirty = true;
            }
            
            // Cell states are resent only when a status exists, the object is active and no run is
            // in progress.
            if (_tower.Status != null && gameObject.activeInHierarchy && !_isCoreographing)
            {
                StartCoroutine(CoreographFocus());
            }
        }
    }

    public void SetTower(TowerInfoModel tower)
    {
        // Same as assigning Tower, including the event and the refresh.
        Tower = tower;
    }
    
    /// <summary>
    /// Rebuild the tower and all of its children.
    /// </summary>
    public void RebuildTower()
    {
        // Clear out the layout group's list
        RaisePropertyChanged("Tiers", Enumerable.Empty<Tier>());

        // Set the tiers
        RaisePropertyChanged("Tiers", Tiers);

        // Refresh follows so the theme and cell states are applied to the rebuilt tiers.
        Refresh();
    }
#endregion
    
#region Button Calls


    /// <summary>
    /// Tracks whether the user has something to claim
    /// </summary>
    public bool ChallengeButtonInteractive
    {
        get
        {
            // Interactive when nothing is loading and the player either can play now or has a
            // pay-ahead cost, even a cost of 0. For example, while waiting for the next entry with
            // PayAheadCost 5, the button stays active so the pay-ahead route can be taken.
            return !IsLoading && (CanPlay || _tower.Status.PayAheadCost.HasValue);
        }
    }

    /// <summary>
    /// Open the game
    /// </summary>
    public void OpenGame()
    {
        // Pushes the game board view and never marks a fresh start.
        OpenDMSGame(true);
    }
    
    /// <summary>
    /// Open DMSGameBoradView for master at current position
    /// If push is false the current view will be replaced
    /// </summary>
    /// <param name="pushView">Push view.</param>
    /// <param name="isFreshStart">is starting for the first.</param>
    void OpenDMSGame(bool pushView, bool isFreshStart = false)
    {
        // IsLoading also blocks a second request while a download is still running.
        if (IsLoading || _tower == null || _tower.Tower == null)
        {
            return;
        }

        // An inactive tower gets an expiry alert instead of a download, and dismissing the alert
        // leaves this view.
        if (!_tower.IsActive())
        {
            var eventData = new AlertEvent();
            eventData.Title = LocalizationManager.GetString("ErrorTitle");
            eventData.Message = LocalizationManager.GetString("ChallengeExpired");
            eventData.OnDismiss = () =>
            {
                NavigateBack();
            };
            DomainEvents.Raise(eventData);
        }
        else
        {
            // Set before the request and cleared in its callback, which also disables the
            // challenge button through the IsLoading setter.
            IsLoading = true;
            IndeterminateOperationPopup popup = new IndeterminateOperationPopup(LocalizationManager.GetString("LoadingDMSGame"));
            NewUserExperienceManager.CompleteDMSTowerNUX(popView: true);
            CommonServiceFactory.GetService<TowersManager>().DownloadTowerGame(_tower, (error, game) =>
                {
                    // The popup and the loading flag are released first, whether the download
                    // succeeded or failed.
                    popup.ReleaseReservation();
                    IsLoading = false;
					if(error != null || game == null)
					{
						var eventData = new AlertEvent();
						eventData.Title = LocalizationManager.GetString("OpenGameErrorTitle");
						eventData.Message = LocalizationManager.GetString("OpenGameErrorMessage");
        
						DomainEvents.Raise(eventData);
					}
					else
					{
						// Children are told the challenge was issued before the game board
						// receives the game.
						RaiseMessageToChildViewModels("IssuedChallenge");
						DMSGameBoardViewModel dmsGameBoard = CommonServiceFactory.GetService<Views>().DMSGameBoardView;
						if (dmsGameBoard != null)
						{
							// The board always receives the game; it is shown only when pushView
							// is true, so a fresh start prepares the board without opening it.
							dmsGameBoard.SetDMSGame(game, _tower, isInitialState: true, isFreshStart: isFreshStart);
							if (pushView)
							{
								dmsGameBoard.Show();
							}
						}
					}
                });
		}
    }

    /// <summary>
    /// Track whether this challenge is loading
    /// </summary>
    public bool IsLoading
    {
        get { return _isLoading; }
        set
        {
            _isLoading = value;
            // ChallengeButtonInteractive depends on IsLoading, so its binding is refreshed with
            // every change.
            RaisePropertyChanged("IsLoading", value);
            RaisePropertyChanged("ChallengeButtonInteractive", ChallengeButtonInteractive);
        }
    }
    
	/// <summary>
	/// Track whether this challenge is loading theme and images
	/// </summary>
	public bool IsLoadingThemeAndCells
	{
		get { return _isLoadingThemeAndCells; }
		set
		{
            // Set in OnEnable for a real enable of the current view and cleared at the end of
            // DeferLoadDependentUpdates.
            _isLoadingThemeAndCells = value;
			RaisePropertyChanged("IsLoadingThemeAndCells", value);
		}
	}
	
	/// <summary>
    /// Open DMSHelpViewModel
    /// </summary>
    public void ShowHelp()
    {
        // Opens help only when the help screen has registered itself and this view is on top, so
        // taps from a covered view do nothing.
        if(CommonServiceFactory.ServiceExists<DMSHelpScreenViewModel>() && 
            CommonServiceFactory.GetService<RootViewStack>().Current == this)
        {
            CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<DMSHelpScreenViewModel>());
        }
    }

    /// <summary>
    /// User hits the back button.
    /// </summary>
    public void NavigateBack()
    {
        // The trigger fires before the pop so the bound animation starts while this view is still
        // current.
        RaiseTrigger("NavigateBack");
        CommonServiceFactory.GetService<RootViewStack>().Pop();
    }
    
    /// <summary>
    /// Issue the next challenge.
    /// </summary>
    public void IssueChallenge()
    {
        // The trigger and interactivity refresh happen on every tap, but a challenge is issued
        // only while this view is the current root view.
        RaiseTrigger("IssueChallengeButton");
        RaisePropertyChanged("ChallengeButtonInteractive", ChallengeButtonInteractive);
        if (CommonServiceFactory.GetService<RootViewStack>().Current == this)
        {
			IssueDMSChallenge(true, false, isFreshStart: false);
		}
    }

    /// <summary>
    /// issue the next challenge and don`t affect the user data
    /// </summary>
    public void IssueFreshStart()
    {
        // Skips the pay-ahead check and does not push the game view, so OpenDMSGame only hands a
        // fresh-start game to the board.
        IssueDMSChallenge(false, true, isFreshStart: true);
    }

    /// <summary>
    /// Issues the next DMS challenge.
    /// </summary>
    /// <param name="pushGameView">If set to <c>true</c> push the game view.</param>
	/// <param name="skipPayAhead">If set to <c>true</c> skip pay ahead.</param>
	/// <param name="isFreshStart">is starting for the first.</param>
    void IssueDMSChallenge(bool pushGameView, bool skipPayAhead, bool isFreshStart = false)
    {		
        // Without a status nothing happens, because both routes below read it.
        if (_tower != null && _tower.Status != null)
        {
            // The pay-ahead route is taken only while the next entry start is still in the future
            // and the tower is active; if CanPayAhead is false on this route, the call does
            // nothing.
            if (!skipPayAhead && _tower.Status.EntryStartTime != null &&
                _tower.Status.EntryStartTime.Value > NetworkService.ApproximateServerTime && _tower.IsActive())
            {
                if (CanPayAhead)
                {
                    // A zero cost pays ahead at once; any other cost opens the skip-wait screen
                    // for the master at the status tier and master indices, pushed only when
                    // pushGameView is true.
                    if (_tower.Status.PayAheadCost.Value == 0)
                    {
                        DMSPayAhead();
                    }
                    else
                    {
						var dmsPrePostViewModel = CommonServiceFactory.GetService<DMSPrePostViewModel>();
                        dmsPrePostViewModel.SetData(new DMSPrePostViewModel.DMSPrePostDto() { tower = _tower, state = DMSPrePostViewModel.DMSPrePostDto.DisplayState.SkipWaitTime, master = _tower.Tower.Tiers[_tower.Status.TierIndex].MasterChallenges[_tower.Status.MasterChallengeIndex]});
						if (pushGameView)
						{
							CommonServiceFactory.GetService<RootViewStack>().Push(dmsPrePostViewModel);
						}
                    }
                }
            }
            else
            {
                // Also reached for an inactive tower, where OpenDMSGame shows the expiry alert.
                OpenDMSGame(pushGameView, isFreshStart: isFreshStart);
            }
        }
    }
    
    /// <summary>
    /// Performs the pay ahead transaction.
    /// </summary>
    public void DMSPayAhead()
    {
        var inventory = CommonServiceFactory.GetService<InventoryService>().Inventory;
        // Compares the user's quantity of the cost commodity with the pay-ahead cost, treating a
        // missing cost as 0.
        var userPayAheadCost = inventory.GetQuantity(_tower.Status.PayAheadCostKey);
        var newMasterTotalCost = _tower.Status.PayAheadCost ?? 0;
        
        // A shortfall opens the insufficient inventory prompt for the difference; for example, a
        // cost of 50 against 30 owned asks for 20 more.
        if (userPayAheadCost < newMasterTotalCost)
        {
			InsufficientInventoryViewModel.Show(newMasterTotalCost - userPayAheadCost,
                                                _tower.Status.PayAheadCostKey,
                                                LocalizationManager.GetString("InsufficientDMSPayAheadInventoryAction"),
                                                "BonusRollStore");
        }
        else
        {
            IsLoading = true;
            var networkRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().DmsPayAhead(_tower, (response) =>
                {
                    // The loading flag is cleared first for both success and error responses.
                    IsLoading = false;
                    if (response.IsSuccess)
                    {
                        // immediately adjust inventory
                        CommonServiceFactory.GetService<InventoryService>().AdjustInventoryLocally(_tower.Status.PayAheadCostKey, -_tower.Status.PayAheadCost.Value);
                        
                        // copy over game state
                        _tower.Status = response.Data.TowerStatus;
                        // The new status is stored before the change is broadcast and before
                        // OpenGame, so the game opens with the paid-ahead state.
                        Entities<TowerInfoModel>.RaiseEntityChanged(_tower);
                        OpenGame();
                    }
                    else
					{
                        Debug.LogError("Error response while requesting pay ahead: " + response.Error);
                        
                        // An expired tower gets its own message; both error alerts leave this view
                        // when dismissed.
                        if (response.Error.ErrorCode == Errors.MasterShowdown.TowerExpired.ErrorCode)
                        {
                            var alert = new AlertEvent();
                            alert.Title = LocalizationManager.GetString("DmsPayAheadServerErrorTitle");
                            alert.Message = LocalizationManager.GetString("ChallengeExpired");
                            alert.OnDismiss = () => 
                            {
                                NavigateBack();
                            };

                            DomainEvents.Raise(alert);
                        }
                        else
                        {
                            var alert = new AlertEvent();
                            alert.Title = LocalizationManager.GetString("DmsPayAheadServerErrorTitle");
                            alert.Message = LocalizationManager.GetString("DmsPayAheadServerErrorBody");
                            alert.OnDismiss = () => 
                            {
                                NavigateBack();
                            };

                            DomainEvents.Raise(alert);
                        }

					}
                });
            
            // The request only runs once queued, and its callback arrives later, after this method
            // has returned.
            NetworkService.QueueNetworkRequest(networkRequest);
        }
    }

	/// <summary>
	/// Determines whether this player can play.
	/// </summary>
	/// <returns><c>true</c> if this player can play; otherwise, <c>false</c>.</returns>
	public bool CanPlay
	{
		get
		{
			// Never played, or played with no entry start time, allows play; otherwise play is
			// allowed only after the start time has passed. For example, a start time one minute
			// after the approximate server time gives false.
			if (_tower == null || _tower.Status == null)
			{
				return false;
			}

            if(_tower.Status.NeverPlayed)
            {
                return true;
            }

            if(!_tower.Status.NeverPlayed && _tower.Status.EntryStartTime == null)
            {
                return true;
            }

            return _tower.Status.EntryStartTime != null && _tower.Status.EntryStartTime < NetworkService.ApproximateServerTime;
		}
	}

    public bool HasStarted
    {
        get
        {
            // True when a status exists and NeverPlayed is false.
            if (_tower == null || _tower.Status == null)
            {
                return false;
            }

            if(_tower.Status.NeverPlayed)
            {
                return false;
            }

            return true;
        }
    }

    public string NextMatchTimeText
    {
        get
        {
            var text = string.Empty;
            // Empty when there is no status or a game is in progress, and also when the player can
            // play now.
            if(_tower == null || _tower.Status == null || _tower.Status.MasterChallengeStatus == MasterChallengeStatus.InProgress)
            {
                return text;
            }

            if(!CanPlay)
            {
                if(_tower.Status.EntryStartTime != null && _tower.Status.EntryStartTime > NetworkService.ApproximateServerTime)
                {

                    // With the start time still ahead but the entry end time already past, the
                    // text stays empty.
                    if(_tower.Status.EntryEndTime != null && _tower.Status.EntryEndTime < NetworkService.ApproximateServerTime)
                    {
                        return text;
                    }
                }

                // Compares day-of-year in local time. A start on tomorrow's day shows the
                // DMSNextChallenge text with the hour and minute, a start on today's day shows the
                // Today text with the hour and minute, and any other day uses the Today text with
                // the general short date and time.
                var localTime = _tower.Status.EntryStartTime.Value.ToLocalTime();
                var sameDay = localTime.DayOfYear == NetworkService.ApproximateServerTime.ToLocalTime().AddDays(1).DayOfYear;
                var todaySameDay = localTime.DayOfYear == NetworkService.ApproximateServerTime.ToLocalTime().DayOfYear;
                if(sameDay)
                {
                    text = string.Format(LocalizationManager.GetString("DMSNextChallenge"), localTime.LocalizedTime("h:mm tt"));
                }
                else if(todaySameDay)
                {
                    text = string.Format(LocalizationManager.GetString("DMSNextChallengeToday"), localTime.LocalizedTime("h:mm tt"));
                }
                else
                {
                    text = string.Format(LocalizationManager.GetString("DMSNextChallengeToday"), localTime.ToString("g"));
                }

                // A positive pay-ahead cost adds a second line from DMSNextChallengeOr.
                if(_tower.Status.PayAheadCost.HasValue && _tower.Status.PayAheadCost.Value > 0)
                {
                    text += "\n";
					text += LocalizationManager.GetString("DMSNextChallengeOr");
                }
            }

			// The timer colour comes from the theme, so the text stays uncoloured until
			// ApplyTowerTheme has set the colour settings.
			if (_colorSettings != null)
			{
				text = CommodityStringHelper.ColorString(text, _colorSettings.TowerCellTimerColor);
			}
            return text;
        }
    }

	/// <summary>
	/// Text to display in challenge button.
	/// </summary>
	public string ChallengeButtonText
	{
		get
		{

			// Null when no tower or status exists.
			string buttonString = null;
			if (_tower == null || _tower.Status == null)
			{
				buttonString = null;
			}
            else if(_tower.Status.MasterChallengeStatus == MasterChallengeStatus.InProgress)
            {
                // A game in progress always offers Continue, ahead of any timing checks.
                buttonString = LocalizationManager.GetString("Continue");
            }
			else if (!CanPlay)
			{
                var showsExpiry = false;
				// Expiry text is used only when the start time is ahead and the entry end time has
				// already passed; the time left is shown in FriendlyText form.
				if(_tower.Status.EntryStartTime != null && _tower.Status.EntryStartTime > NetworkService.ApproximateServerTime)
				{
					if(_tower.Status.EntryEndTime != null && _tower.Status.EntryEndTime < NetworkService.ApproximateServerTime)
					{
						TimeSpan timeLeft;
						if (_tower.Status.MasterChallengeStatus == MasterChallengeStatus.InProgress)
						{
							timeLeft = _tower.Status.EntryEndTime.Value - NetworkService.ApproximateServerTime;
						}
						else
						{
							timeLeft = _tower.Status.GameEndTime.Value - NetworkService.ApproximateServerTime;
						}
                       
						buttonString = string.Format(LocalizationManager.GetString("DMSMainMenuCellExpires"), timeLeft.FriendlyText());
                        showsExpiry = true;
					}
                }

                // Otherwise the label is ChallengeWithTime when a positive pay-ahead cost exists
                // or the tower has been played, and ComeBackSoonWithTime when it has never been
                // played and has no cost.
                if (!showsExpiry)
                {
                    if(_tower.Status.PayAheadCost.HasValue && _tower.Status.PayAheadCost.Value > 0)
                    {
                        buttonString = string.Format(LocalizationManager.GetString("ChallengeWithTime"));
                    }
                    else if(_tower.Status.NeverPlayed)
                    {
                        buttonString = string.Format(LocalizationManager.GetString("ComeBackSoonWithTime"));
                    }
                    else
                    {
                        buttonString = string.Format(LocalizationManager.GetString("ChallengeWithTime"));                    
                    }

                    // A positive cost is appended in a rich-text size 30 span, with the formatted
                    // amount followed by the commodity sprite.
                    if(_tower.Status.PayAheadCost.HasValue && _tower.Status.PayAheadCost.Value > 0)
                    {
                        var sprite = CommodityStringHelper.GetSprite(_tower.Status.PayAheadCostKey, null);
                        buttonString += string.Format("<size=30> {0} {1}</size>", CommodityStringHelper.FormatString(_tower.Status.PayAheadCost.ToString(), true), sprite);
                    }
                }
			}
			else 
			{
				// When CanPlay is true the localized Challenge text is returned directly, with a
				// fallback value passed in.
				return LocalizationManager.GetString("Challenge", "<size=40>Challenge</size>", "Shown on challenge button when game not started");
			}
			
			return buttonString;
		}
	}

	/// <summary>
	/// Gets the challenge end timer.
	/// </summary>
	public string ChallengeEndTimer
	{
		get
		{
			// Null when there is no tower, inner tower or status, so the timer binding is cleared.
			if (_tower == null || _tower.Tower == null || _tower.Status == null)
			{
				return null;
			}
			
			// Null once the end date has passed or when none is set.
			if (_tower.Tower.EndDate != null && _tower.Tower.EndDate > NetworkService.ApproximateServerTime)
			{
				string timerText;
				if (_textSettings != null && !string.IsNullOrEmpty(_textSettings.TowerTimerText))
				{
					timerText = _textSettings.TowerTimerText;
				}
				else
				{
					timerText = LocalizationManager.GetString("TowerTimerLabel", "Tower ends in:", "Expiration text label at the top of the DMS towers");
				}

				// The largest non-zero unit picks the format. For example, 1 day 3 hours 20
				// minutes gives the days format " 1d 3h 20m", and 5 minutes 9 seconds gives " 5m
				// 9s".
				var timeLeft = _tower.Tower.EndDate.Value - NetworkService.ApproximateServerTime;
				
				if (timeLeft.Days > 0)
				{
					return timerText + string.Format(LocalizationManager.GetString("ChallengeEndsInDays3", " {0}d {1}h {2}m", "Time labels for challenge ends in text"), timeLeft.Days, timeLeft.Hours, timeLeft.Minutes);
				}
				if (timeLeft.Hours > 0)
				{
					return timerText + string.Format(LocalizationManager.GetString("ChallengeEndsInHours3", " {0}h {1}m {2}s", "Time labels for challenge ends in text"), timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
				}
				if (timeLeft.Minutes > 0)
				{
					return timerText + string.Format(LocalizationManager.GetString("ChallengeEndsInMinutes3", " {0}m {1}s", "Time labels for challenge ends in text"), timeLeft.Minutes, timeLeft.Seconds);
				}
				
				return timerText + string.Format(LocalizationManager.GetString("ChallengeEndsInSeconds3", " {0}s", "Time labels for challenge ends in text"), timeLeft.Seconds);
			}

			return null;
		}
	}


	/// <summary>
	/// Gets the win streak text.
	/// </summary>
	public string WinStreakText
	{
		get
		{
			if (_tower == null || _tower.Status == null)
			{
				return null;
			}
			
			// The streak count comes straight from the status, without the null-status case used
			// elsewhere.
			return string.Format(LocalizationManager.GetString("Streak", "{0} Streak", "snippet saying saying {0} Streak"), _tower.Status.StreakCount);
		}
	}

	/// <summary>
	/// Gets a value indicating whether the user can pay ahead on this tower.
	/// </summary>
	/// <value><c>true</c> if this instance can pay ahead; otherwise, <c>false</c>.</value>
	public bool CanPayAhead
	{
		// Any non-null cost counts, including 0, which IssueDMSChallenge treats as an immediate
		// pay-ahead.
		get { return _tower != null && _tower.Status != null && _tower.Status.PayAheadCost != null; }
	}
#endregion
	
#region Tier and Master Components

	/// <summary>
	/// Creates a list of tier components
	/// </summary>
	public IEnumerable<Tier> Tiers 
	{
		get
		{
			// Yields tiers from the highest index down; for three tiers the order is 2, 1, 0. Each
			// enumeration builds new Tier objects, which is why the bindings use TiersComparer.
			if (_tower != null && _tower.Tower != null && _tower.Tower.Tiers != null)
			{
				for (int i = _tower.Tower.Tiers.Length - 1; i >= 0; i--)
				{
					var tier = new Tier(_tower.Tower.Tiers[i]);
                    tier.Index = i;
					// The comparer reads the tower Id through this reference, so it must be set on
					// every Tier yielded.
					tier.Tower = _tower;
					
					yield return tier;
				}
			}
		}
	}
	
	/// <summary>
	/// Compares tiers to each other in order to set proper animator state
	/// </summary>
	public IEqualityComparer<object> TiersComparer 
	{
		// Returns the single comparer instance made when this view model was created.
		get { return _tierComparer; }
	}
#endregion
	
#region Tower Colors

    /// <summary>
    /// Background color of the challenge button.
    /// </summary>
    public Color ChallengeButtonBackgroundColor
    {
        // Like the colour properties below, this falls back to white until ApplyTowerTheme has
        // loaded the colour settings.
        get { return _colorSettings != null ? _colorSettings.ChallengeButtonBackgroundColor : Color.white; }
    }

    /// <summary>
    /// Text color of the challenge button.
    /// </summary>
    public Color ChallengeButtonTextColor
    {
        get { return _colorSettings != null ? _colorSettings.ChallengeButtonTextColor : Color.white; }
    }
    
    /// <summary>
    /// Background color of the tower.
    /// </summary>
    public Color TowerBackgroundColor
    {
        get { return _colorSettings != null ? _colorSettings.TowerBackgroundColor : Color.white; }
    }

    /// <summary>
    /// Background color of the timer.
    /// </summary>
    public Color TimerBackgroundColor
    {
        get { return _colorSettings != null ? _colorSettings.TimerBackgroundColor : Color.white; }
    }

    /// <summary>
    /// Color of the timer's text.
    /// </summary>
    public Color TimerTextColor
    {
        get { return _colorSettings != null ? _colorSettings.TimerTextColor : Color.white; }
    }

    /// <summary>
    /// Background color of the section headers.
    /// </summary>
    public Color SectionHeaderBackgroundColor
    {
        get { return _colorSettings != null ? _colorSettings.SectionHeaderBackgroundColor : Color.white; }
    }

    /// <summary>
    /// Text color of the supporting act.
    /// </summary>
    public Color PrimaryTextColor
    {
        get { return _colorSettings != null ? _colorSettings.PrimaryTextColor : Color.white; }
    }

    /// <summary>
    /// Text color of body.
    /// </summary>
    public Color SecondaryTextColor
    {
        get { return _colorSettings != null ? _colorSettings.SecondaryTextColor : Color.white; }
    }

    /// <summary>
    /// Color of the completed score (club).
    /// </summary>
    public Color AvgScoreTextColor
    {
        get { return _colorSettings != null ? _colorSettings.AvgScoreTextColor : Color.white; }
    }

    /// <summary>
    /// The background color of the rank (hard level).
    /// </summary>
    public Color DifficultyContainerBackgroundColor
    {
        get { return _colorSettings != null ? _colorSettings.DifficultyContainerBackgroundColor : Color.white; }
    }

    /// <summary>
    /// The background color of the "VS" text beside the picture.
    /// </summary>
    public Color VSButtonColor
    {
        get { return _colorSettings != null ? _colorSettings.VsButtonBackgroundColor : Color.white; }
    }

    /// <summary>
    /// Background color of the prize tiles
    /// </summary>
    public Color PrizesBackgroundColor
    {
        get { return _colorSettings != null ? _colorSettings.PrizesBackgroundColor : Color.white; }
    }

    /// <summary>
    /// Color of the "X% Complete" bar when at a high tier.
    /// </summary>
    public Color HighestReachedTextColor
    {
        get { return _colorSettings != null ? _colorSettings.HighestReachedTextColor : Color.white; }
    }
    
    /// <summary>
    /// Color of the win streak text.
    /// </summary>
    public Color WinStreakTextColor
    {
        get { return _colorSettings != null ? _colorSettings.WinStreakTextColor : Color.white; }
    }

    /// <summary>
    /// Color of the tier rewards background.
    /// </summary>
    public Color TierRewardsBackgroundColor
    {
        get { return _colorSettings != null ? _colorSettings.TierRewardsBackgroundColor : Color.white; }
    }

    public Color EndGameBlurTintColor
    {
        get { return _colorSettings != null ? _colorSettings.EndGameBlurTintColor : Color.white; }
    }

    /// <summary>
    /// The background color of the tower cell info
    /// </summary>
    public Color TowerCellInfoBackgroundColor
    {
        get { return _colorSettings != null ? _colorSettings.TowerCellInfoBackgroundColor : Color.white; }
    }

	public Color ProgressBarPrimaryColor
	{
		get { return _colorSettings != null ? _colorSettings.ProgressBarPrimaryColor : Color.white; }
	}

    public Color ProgressTextColor
    {
        get { return _colorSettings != null ? _colorSettings.ProgressTextColor : Color.white; }
    }
    
    public Color ProgressBarBackgroundColor
    {
        get { return _colorSettings != null ? _colorSettings.ProgressBarBackgroundColor : Color.white; }
    }
    
	public Color ProgressBarEmptyColor
	{
		get { return _colorSettings != null ? _colorSettings.ProgressBarEmptyColor : Color.white; }
	}

    public Color StreakBackgroundPrimaryColor
    {
        get { return _colorSettings != null ? _colorSettings.StreakBackgroundPrimaryColor : Color.white; }
    }

    public Color TowerCellTitleTextColor
    {
        get { return _colorSettings != null ? _colorSettings.TowerCellTitleTextColor : Color.white; }
    }

    public Color[] TowerGradient
    {
        // Secondary colour first, then primary; null until a theme has been applied.
        get { return _colorSettings != null ? new Color[] { _colorSettings.TowerBackgroundSecondaryColor, _colorSettings.TowerBackgroundColor } : null; }
    }
    
    public Color[] StreakCircleGradient
    {
        // Primary colour first, then secondary, the opposite order to TowerGradient.
        get { return _colorSettings != null ? new Color[] { _colorSettings.StreakBackgroundPrimaryColor, _colorSettings.StreakBackgroundSecondaryColor } : null; }
    }
#endregion
	
#region Image Paths
	/// <summary>
	/// Gets the tower background texture.
	/// </summary>
	public Sprite TowerBackground
	{
		// These sprites are assigned by LoadThemeImage callbacks and SetDefaultTowerImages.
		// Setting one raises no change notification by itself; LoadThemeImage raises it using the
		// property name passed in.
		get; set;
	}
	
	/// <summary>
	/// Gets the challenge button background texture.
	/// </summary>
	public Sprite ChallengeButtonBackground
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the highlighted challenge button background texture.
	/// </summary>
	public Sprite ChallengeButtonBackgroundHighlight
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the highest reached banner texture.
	/// </summary>
	public Sprite HighestReachedBanner
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the win streak banner texture.
	/// </summary>
	public Sprite WinStreakBanner
	{
		get; set;
	}

	/// <summary>
	/// Gets the profile hub image texture.
	/// </summary>
	public Sprite ProfileHubImage
	{
		get; set;
	}

    /// <summary>
    /// Gets the profile hub image complete texture.
    /// </summary>
    public Sprite ProfileHubImageComplete
    {
        get;
        set;
    }

	/// <summary>
	/// Gets the ftue image 1.
	/// </summary>
	public Sprite FtueImage1
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the ftue image 2.
	/// </summary>
	public Sprite FtueImage2
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the ftue image 3.
	/// </summary>
	public Sprite FtueImage3
	{
		get; set;
	}

	/// <summary>
	/// Gets the tower Cell title header image.
	/// </summary>
	public Sprite TowerCellTitleHeaderImage
	{
		get; set;
	}

	/// <summary>
	/// Gets the tower Cell particle image.
	/// </summary>
	public Sprite TowerCellParticleImagePath
	{
		get; set;
	}

	/// <summary>
	/// Gets the ftue image ad.
	/// </summary>
	public Sprite FtueImageAd
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the ftue image 2.
	/// </summary>
	public Sprite FtuePage2Image
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the arrow image.
	/// </summary>
	public Sprite ArrowImage
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the arrow highlight image.
	/// </summary>
	public Sprite ArrowHighlight
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the info image.
	/// </summary>
	public Sprite InfoImage
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the info image highlight.
	/// </summary>
	public Sprite InfoImageHighlight
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the header title.
	/// </summary>
	public Sprite HeaderTitle
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the header back button.
	/// </summary>
	public Sprite HeaderBackButton
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the header back button highlight.
	/// </summary>
	public Sprite HeaderBackButtonHighlight
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the tier background image.
	/// </summary>
	public Sprite TierBackgroundImage
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the tier prizes background image.
	/// </summary>
	public Sprite TierPrizesBackgroundImage
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the tier header image.
	/// </summary>
	public Sprite TierHeaderImage
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the tier header chevron image.
	/// </summary>
	public Sprite TierHeaderChevronImage
	{
		get; set;
	}
	
	/// <summary>
	/// Gets the tier header background image.
	/// </summary>
	public Sprite TierHeaderBackgroundImage
	{
		get; set;
	}

    /// <summary>
    /// Gets the avatar slot image.
    /// </summary>
    public Sprite AvatarSlotImage
    {
        get;
        set;
    }

    /// <summary>
    /// Apply the theme from the backend (if one is specified).
    /// </summary>
	public void ApplyTowerTheme()
    {
        if (_tower != null && _tower.Tower != null)
        {
            // The dirty flag is cleared first, so HandleSegueComplete does not apply the same
            // theme twice.
            _isThemeDirty = false;

            _colorSettings = TowerSkinColorSettings.Get(_tower);
            var imagePaths = TowerSkinImagePaths.Get(_tower);
            // Without themed images the defaults are set and earlier textures released;
            // DownloadImages still runs and fills in defaults for the empty paths.
            if (!imagePaths.HasImages)
            {
                SetDefaultTowerImages();
            }

            DownloadImages(imagePaths);
        }
    }
    
	/// <summary>
	/// Download the images via backend or uses default
	/// </summary>
    void DownloadImages(TowerSkinImagePaths imagePaths)
    {
        // Each image is assigned through LoadThemeImage; images without a default become null when
        // the path is empty or the download fails. Downloads finish in any order, and each raises
        // its own property change.
        var staticImages = CommonServiceFactory.GetService<StaticImages>();
        
		// tower
		LoadThemeImage(imagePaths, imagePaths.HeaderBackgroundImagePath, "TowerBackground", (tex) =>
		{
			TowerBackground = tex;
		}, staticImages.DefaultHeaderBackgroundSprite);
		
		// title
		LoadThemeImage(imagePaths, imagePaths.HeaderTitleImagePath, "HeaderTitle", (tex) =>
		{
			HeaderTitle = tex;
		});
		
		// back button
		LoadThemeImage(imagePaths, imagePaths.HeaderBackButtonImagePath, "HeaderBackButton", (tex) =>
		{
			HeaderBackButton = tex;
		}, staticImages.DefaultBackArrowSprite);
		
		// back button highlight
		LoadThemeImage(imagePaths, imagePaths.HeaderBackButtonHighlightImagePath, "HeaderBackButtonHighlight", (tex) =>
		{
			HeaderBackButtonHighlight = tex;
		});
		
		
		// info artwork
		LoadThemeImage(imagePaths, imagePaths.HeaderHelpButtonImagePath, "InfoImage", (tex) =>
		{
			InfoImage = tex;
		}, staticImages.DefaultInfoIconSprite);
		
		// info artwork highlight
		LoadThemeImage(imagePaths, imagePaths.HeaderHelpButtonHighlightImagePath, "InfoImageHighlight", (tex) =>
		{
			InfoImageHighlight = tex;
		});
		
		// tier header chevron
		LoadThemeImage(imagePaths, imagePaths.SectionHeaderChevronImagePath, "TierHeaderChevronImage", (tex) =>
		{
			TierHeaderChevronImage = tex;
		}, staticImages.DefaultDMSTierHeaderChevronSprite);
		
		// challenge button background
		LoadThemeImage(imagePaths, imagePaths.ChallengeButtonImagePath, "ChallengeButtonBackground", (tex) =>
		{
			ChallengeButtonBackground = tex;
		}, staticImages.DefaultChallengeButtonSprite);
		
		// challenge button highlight
		LoadThemeImage(imagePaths, imagePaths.ChallengeButtonHighlightImagePath, "ChallengeButtonBackgroundHighlight", (tex) =>
		{
			ChallengeButtonBackgroundHighlight = tex;
		}, staticImages.DefaultChallengeButtonSprite);
		
		// avatar slot
		LoadThemeImage(imagePaths, imagePaths.AvatarSlotImagePath, "ProfileHubImage", (tex) =>
		{
			ProfileHubImage = tex;
		}, staticImages.DefaultAvatarSlotImageSprite);
        
        // avatar slot complete
        LoadThemeImage(imagePaths, imagePaths.AvatarSlotCompletedImagePath, "ProfileHubImageComplete", (tex) =>
        {
            ProfileHubImageComplete = tex;
        }, staticImages.DefaultAvatarSlotImageSprite);

		// highest reached banner
		LoadThemeImage(imagePaths, imagePaths.HighestReachedBannerImagePath, "HighestReachedBanner", (tex) =>
		{
			HighestReachedBanner = tex;
		}, staticImages.DefaultDMSHighestReachedBannerSprite);
		
		// win streak banner
		LoadThemeImage(imagePaths, imagePaths.WinStreakBannerImagePath, "WinStreakBanner", (tex) =>
		{
			WinStreakBanner = tex;
		}, staticImages.DefaultDMSWinStreakBannerSprite);

		// ftue images
		LoadThemeImage(imagePaths, imagePaths.FtuePage1ImagePath, "FtueImage1", (tex) =>
		{
			FtueImage1 = tex;
		});

		LoadThemeImage(imagePaths, imagePaths.FtueAdvertisementImagePath, "FtueImageAd", (tex) =>
		{
			FtueImageAd = tex;
		});

		LoadThemeImage(imagePaths, imagePaths.FtuePage2ImagePath, "FtuePage2Image", (tex) =>
		{
			FtuePage2Image = tex;
		});
		
		LoadThemeImage(imagePaths, imagePaths.FtuePage3ImagePath, "FtueImage3", (tex) =>
		{
			FtueImage3 = tex;
		});

        LoadThemeImage(imagePaths, imagePaths.TowerCellTitleHeaderImagePath, "TowerCellTitleHeaderImage", (tex) =>
        {
            TowerCellTitleHeaderImage = tex;
        });
        
        LoadThemeImage(imagePaths, imagePaths.TowerCellParticleImagePath, "TowerCellParticleImagePath", (tex) =>
        {
            TowerCellParticleImagePath = tex;
        });
    }
    
	/// <summary>
	/// Reloads the challenge button images.
	/// </summary>
    public void RefreshChallengeButtonImages()
    {
        if (_tower != null && _tower.Tower != null)
        {
            var imagePaths = TowerSkinImagePaths.Get(_tower);
            var staticImages = CommonServiceFactory.GetService<StaticImages>();
            var textureManager = CommonServiceFactory.GetService<TextureManager>();
            // Like SetDefaultTowerImages but limited to the two challenge button sprites,
            // releasing their textures before switching to defaults.
            if (!imagePaths.HasImages)
            {
                if (ChallengeButtonBackground != null)
                {
                    textureManager.ReleaseTexture(ChallengeButtonBackground.texture);
                }
                ChallengeButtonBackground = staticImages.DefaultChallengeButtonSprite;

                if (ChallengeButtonBackgroundHighlight != null)
                {
                    textureManager.ReleaseTexture(ChallengeButtonBackgroundHighlight.texture);
                }
                ChallengeButtonBackgroundHighlight = staticImages.DefaultChallengeButtonSprite;
            }

            // challenge button background
            LoadThemeImage(imagePaths, imagePaths.ChallengeButtonImagePath, "ChallengeButtonBackground", (tex) =>
            {
                ChallengeButtonBackground = tex;
            }, staticImages.DefaultChallengeButtonSprite);

            // challenge button highlight
            LoadThemeImage(imagePaths, imagePaths.ChallengeButtonHighlightImagePath, "ChallengeButtonBackgroundHighlight", (tex) =>
            {
                ChallengeButtonBackgroundHighlight = tex;
            }, staticImages.DefaultChallengeButtonSprite);
        }
    }

	/// <summary>
	/// Load an image from url. Uses default texture if not specified.
	/// </summary>
	void LoadThemeImage(TowerSkinImagePaths imagePaths, string path, string propertyName, Action<Sprite> assigner, Sprite defaultTex = null)
    {
        // A path is loaded asynchronously and a failed load falls back to the default; an empty
        // path assigns the default at once. Either way the assigner runs before the change is
        // raised under propertyName, which must match the bound property's name.
        if (!string.IsNullOrEmpty(path))
        {
            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(path, (texture) =>
            {
                if (texture == null)
                {
                    texture = defaultTex;
                }

                assigner(texture);
                RaisePropertyChanged(propertyName, texture);
            });
        }
        else
        {
            assigner(defaultTex);
            RaisePropertyChanged(propertyName, defaultTex);
        }
    }
    
	/// <summary>
	/// Load all tower images default
	/// </summary>
	void SetDefaultTowerImages()
    {
        var textureManager = CommonServiceFactory.GetService<TextureManager>();
        var staticImages = CommonServiceFactory.GetService<StaticImages>();

        // The textures of these four sprites came from TextureManager, so they are released before
        // being replaced; the remaining sprites are set to null.
        if (TowerBackground != null)
        {
            textureManager.ReleaseTexture(TowerBackground.texture);
        }

        TowerBackground = staticImages.DefaultHeaderBackgroundSprite;

        if (ChallengeButtonBackground != null)
        {
            textureManager.ReleaseTexture(ChallengeButtonBackground.texture);
        }

        ChallengeButtonBackground = staticImages.DefaultChallengeButtonSprite;

        if (ChallengeButtonBackgroundHighlight != null)
        {
            textureManager.ReleaseTexture(ChallengeButtonBackgroundHighlight.texture);
        }
        ChallengeButtonBackgroundHighlight = staticImages.DefaultChallengeButtonSprite;

        if (HighestReachedBanner != null)
        {
            textureManager.ReleaseTexture(HighestReachedBanner.texture);
        }

        HighestReachedBanner = null;
        WinStreakBanner = null;
        ProfileHubImage = null;
        ProfileHubImageComplete = null;
        FtueImage1 = null;
        FtueImage2 = null;
        FtueImage3 = null;
        FtueImageAd = null;
        ArrowImage = null;
        ArrowHighlight = null;
        InfoImage = null;
        InfoImageHighlight = null;
        HeaderTitle = null;
        HeaderBackButton = null;
        HeaderBackButtonHighlight = null;
        TierBackgroundImage = null;
        TierPrizesBackgroundImage = null;
        TierHeaderImage = null;
        TierHeaderChevronImage = null;
        TierHeaderBackgroundImage = null;
        TowerCellTitleHeaderImage = null;
        TowerCellParticleImagePath = null;
    }
#endregion
	
#region Events and methods from slot cells
	
	/// <summary>
	/// Opens the streak info.
	/// </summary>
	public void OpenStreakInfo()
	{
		// Opens only once the NUX is finished and this view is on top, always replacing the
		// pre/post data with streak info for this tower.
		if(NewUserExperienceManager.HasFinishedDMSTowerNUX && CommonServiceFactory.GetService<RootViewStack>().Current == this)
		{
            var dmsPrePostViewModel = CommonServiceFactory.GetService<DMSPrePostViewModel>();
            dmsPrePostViewModel.SetData( new DMSPrePostViewModel.DMSPrePostDto() { state = DMSPrePostViewModel.DMSPrePostDto.DisplayState.StreakInfo, tower = _tower});
            CommonServiceFactory.GetService<RootViewStack>().Push(dmsPrePostViewModel);
        }
    }

	public string StreakText
	{
		// These streak values come from the pre/post view model service, filled for this tower by
		// UpdateStreakWhenReady or OpenStreakInfo.
		get { return CommonServiceFactory.GetService<DMSPrePostViewModel>().StreakText; }
	}

	public Sprite StreakPrizeBannerTexture
	{
		get { return CommonServiceFactory.GetService<DMSPrePostViewModel>().StreakPrizeBannerTexture; }
	}
    
	/// <summary>
	/// Gets a value indicating whether this instance is DMS 2.
	/// </summary>
	/// <value><c>true</c> if this instance is DMS 2; otherwise, <c>false</c>.</value>
	public bool IsDMS2
	{
		// Always true for this view model.
		get { return true; }
	}

	public float MastersDefeatedPercentage
	{
		// Defeated masters divided by tower height as a float; for example, 3 of 12 gives 0.25.
		// The setter ignores its value.
		get { return _tower.GetDefeatedMastersCount()/((float)_tower.GetHeight()); }
		set { }
	}

	public string MastersDefeatedString
	{
		// Same counts as text; 3 of 12 gives "3/12".
		get { return string.Format("{0}/{1}", _tower.GetDefeatedMastersCount(), Tower.GetHeight()); }
	}

    public int TowerHeight
	{
        // 0 when no tower is set.
        get{ return _tower != null ? _tower.GetHeight() : 0; }
	}

	public int StreakLength
	{
		get { return CommonServiceFactory.GetService<DMSPrePostViewModel>().StreakLength; }
	}

    /// <summary>
    /// Whether to allow showing the help
    /// </summary>
    public bool CanEnterHelp
    {
        get
        {
            // False until the help screen has registered and reports its menu ready;
            // DMSHelpLoadedEvent makes the binding read this again.
            bool check = false;
            if (CommonServiceFactory.ServiceExists<DMSHelpScreenViewModel>())
            {
                check = CommonServiceFactory.GetService<DMSHelpScreenViewModel>().IsMenuReady;
            }

            return check;
        }
    }

#endregion

    /// <summary>
    /// Whether we should show the nux.
    /// </summary>
    /// <value><c>true</c> if show nux; otherwise, <c>false</c>.</value>
    public bool ShowDMSTowerNUX
    {
        get
        {
            return _showDMSTowerNUX;
        }
        set
        {
            // The NUX view is transitioned in or out on every assignment, even when the value does
            // not change, and then the binding is notified.
            _showDMSTowerNUX = value;

            if (_DMSTowerNUXVM != null)
            {
                if (ShowDMSTowerNUX)
                {
                    _DMSTowerNUXVM.Transition(null, false);
                }
                else
                {
                    _DMSTowerNUXVM.TransitionOut(false);
                }
            }
            RaisePropertyChanged("ShowDMSTowerNUX", ShowDMSTowerNUX);
        }
    }

    /// <summary>
    /// Image of the master of the first tier.
    /// </summary>
    public Sprite DMSNUXMasterImage
    {
        get { return _dmsNUXMasterImage; }
        set 
        { 
            // Set from the texture load in LoadNUXFirstMasterImage; each assignment notifies the
            // binding.
            _dmsNUXMasterImage = value; 
            RaisePropertyChanged("DMSNUXMasterImage", DMSNUXMasterImage); 
        }
    }

    /// <summary>
    /// Dialog for the NUX popups
    /// </summary>
    public string DMSNUXPopupMessage
    {
        get { return _dmsNUXPopupMessage; }
        set
        {
            // Set from the localized NUX text formatted with the first master's name; each
            // assignment notifies the binding.
            _dmsNUXPopupMessage = value;
            RaisePropertyChanged("DMSNUXPopupMessage", DMSNUXPopupMessage);
        }
    }
}
