/*
 * Drives the first-time help popups (NUX steps) in the dice client and records which steps the
 * player has finished. Awake registers the component as a service and stores it in a static field,
 * so the static Start and Complete methods all act on that one instance and on its lazily fetched
 * overlay view model. Each Start method checks the tutorial flag and a per-step completion flag
 * kept in PlayerPrefs before asking the overlay, the tower view model or the gameboard view to
 * show something. Most Complete methods store the flag and then hide the overlay. Named
 * RectTransform and ScrollRect entries kept here serve as highlight targets:
 * RepositionHighlightedObject reads the transforms, and the tower steps use one scroll view to
 * lock scrolling.
 */
using RentaFen;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.Modules.Game;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.UI;
using TorneVik.Dice.Common;
using UnityEngine.UI;


[RegisteredSingleton]
public class NewUserExperienceManager :  PropertyNotifyingMonoBehaviour
{
    /// <summary>
    /// Set by Awake, and every static member reaches instance state through it, so a manager that
    /// wakes later replaces the earlier one.
    /// </summary>
    static NewUserExperienceManager _instance;
    /// <summary>
    /// Held only in memory, unlike the completion flags; while it is true, every Start, Complete,
    /// Hide and Load step below returns without doing anything.
    /// </summary>
    static bool _isTutorial;
    
    /// <summary>
    /// Named UI targets for the overlay to highlight, such as the "NewGame" entry that
    /// IsStartNewGameNUXReady checks for.
    /// </summary>
    Dictionary<string, RectTransform> _highlightTargetTransforms;
    /// <summary>
    /// Scroll views keyed by name; the tower steps look up "DMSChallengeButton" to stop and restart
    /// its scrolling.
    /// </summary>
    Dictionary<string, ScrollRect> _highlightTargetScrollRects;
	/// <summary>
	/// Overlay view model, fetched from the service factory the first time it is needed rather than
	/// in Awake, and shared by all popup steps.
	/// </summary>
	NewUserExperienceOverlayViewModel _NUXVM;
	
    /// <summary>
    /// Read by the hardware back handler and by AllowHardwareBack; the handler clears it after it
    /// closes the overlay.
    /// </summary>
    bool _allowHardwareBack;
    /// <summary>
    /// Last known orientation, seeded once ScreenManager is ready and compared against layout
    /// events so that only real orientation changes reach the overlay.
    /// </summary>
    bool _isLandscape;
    
    /// <summary>
    /// PlayerPrefs keys that hold 1 for finished and 0 otherwise; a missing key reads as 0, so
    /// renaming one makes that step show as unfinished for every existing player.
    /// </summary>
    const string NewGameNUXCompleteKey = "NewGameNUXComplete";
    const string FindABuddyNUXCompleteKey = "FindABuddyNUXComplete";
    const string BonusRollNUXCompleteKey = "BonusRollNUXComplete";
    const string PostBonusRollNUXCompleteKey = "PostBonusRollNUXComplete";
    const string DMSTowerNUXCompleteKey = "DMSTowerNUXComplete";
    const string DMSGameboardNUXCompleteKey = "DMSGameboardNUXComplete";
    const string DMSGameboardFreshStartCompleteKey = "DMSGameboardFreshStartCompleteKey";


    // Use this for initialization
    void Awake ()
    {
        // Registering first lets other code, such as RepositionHighlightedObject, fetch this
        // manager through the service factory.
        CommonServiceFactory.Register<NewUserExperienceManager>(this);

        _instance = this;
        _highlightTargetTransforms = new Dictionary<string, RectTransform>();
        _highlightTargetScrollRects = new Dictionary<string, ScrollRect>();
        
        // allow NUX exit with the hardware back button
        DomainEvents.RegisterDomainEventHandler<HardwareBackEvent>(evt => 
        {
            // Back closes the overlay only when back is allowed and the overlay is active in the
            // hierarchy; in every other case the event is ignored here.
            if (_allowHardwareBack && _instance != null && _instance._NUXVM != null && _instance._NUXVM.gameObject.activeInHierarchy)
            {
                _instance._NUXVM.TransitionOut();
                _instance._allowHardwareBack = false;
            }
        });
        
        // Differentiate new user from p1 user and reset "update" flags
        DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>(evt =>
        {
            // For a returning user both flags become true, so the new game and find-a-buddy steps
            // are skipped; for a new user both go back to false, so the steps show again.
            var isP1 = !evt.IsNewUser;
            HasFinishedFindaBuddyNUX  = isP1;
            HasFinishedNewGameNUX  = isP1;
        });

        // make sure all Nux popups clear if an app change orientations when they are engaged
        DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt =>
        {
            // Events that repeat the current orientation are ignored, so the overlay hears of a
            // switch at most once for each real change.
            if (evt.IsLandscape != _instance._isLandscape)
            {
                _instance._isLandscape = evt.IsLandscape;
                if (_instance != null && _instance._NUXVM != null && _instance._NUXVM.gameObject.activeInHierarchy)
                    _instance._NUXVM.HandleLandscapeSwitch();
            }
        });
    }
    
    void Start()
    {
        // Deferred until the ScreenManager service exists, because GetScreenOrientation fetches it
        // from the factory.
        ServiceUtility.WaitForService<ScreenManager>(screenmanager =>
        {
           StartCoroutine(GetScreenOrientation());
        });
    }

    private IEnumerator GetScreenOrientation()
    {
        // Polls every frame until the screen manager reports ready, so the orientation is not read
        // from a manager that is still setting up.
        yield return new WaitWhile(() => { return !CommonServiceFactory.GetService<ScreenManager>().IsReady; });
        _instance._isLandscape = CommonServiceFactory.GetService<ScreenManager>().IsLandscape;
    }
    /// <summary>
    /// True only while an overlay view model has been fetched and its object is active in the
    /// hierarchy.
    /// </summary>
    public bool IsVisible { get { return _instance != null && _instance._NUXVM != null && _instance._NUXVM.gameObject.activeInHierarchy; } }

    /// <summary>
    /// Console command "nonux": stores every step as done, hides and closes any overlay, and also
    /// tells FtueManager to mark its own steps complete.
    /// </summary>
    [Opencoding.CommandHandlerSystem.CommandHandler(Name = "nonux", Description = "Mark ALL Nux as complete")]
    public void CompleteAndDismissAllNux()
    {
        SetAllNuxComplete();
        if (_instance != null && _instance._NUXVM != null)
        {
            _instance._NUXVM.HideShadesAndPopups();
            _instance._NUXVM.TransitionOut();
        }

        CommonServiceFactory.GetService<FtueManager>().SetAllComplete();
    }

    /// <summary>
    /// Writes all seven PlayerPrefs flags, which covers every step this class tracks.
    /// </summary>
    public static void SetAllNuxComplete()
    {
        HasFinishedNewGameNUX = true;
        HasFinishedFindaBuddyNUX = true;
        HasFinishedBonusRollNUX = true;
        HasFinishedPostBonusRollNUX = true;
        HasFinishedDMSTowerNUX = true;
        HasFinishedDMSGameboardNUX = true;
        HasFinishedDMSGameboardFreshStart = true;
    }
    
    public static bool IsTutorial
    {
        get { return _isTutorial; }
        set { _isTutorial = value; }
    }
    
    public static bool HasFinishedDMSGameboardFreshStart
    {
        // The default of 0 means a step reads as unfinished until its setter stores 1.
        get { return PlayerPrefs.GetInt(DMSGameboardFreshStartCompleteKey, 0) == 1; }
        set { PlayerPrefs.SetInt(DMSGameboardFreshStartCompleteKey, value ? 1 : 0); }
    }
    
    public static bool HasFinishedNewGameNUX
    {
        get { return PlayerPrefs.GetInt(NewGameNUXCompleteKey, 0) == 1; }
        set { PlayerPrefs.SetInt(NewGameNUXCompleteKey, value ? 1 : 0); }
    }
    
    public static bool HasFinishedFindaBuddyNUX
    {
        get { return PlayerPrefs.GetInt(FindABuddyNUXCompleteKey, 0) == 1; }
        set { PlayerPrefs.SetInt(FindABuddyNUXCompleteKey, value ? 1 : 0); }
    }

    public static bool HasFinishedDMSTowerNUX
    {
        // A step with the key unset still counts as finished when the tower manager reports any
        // progress, so setting it to false does not bring the step back for such a player.
        get { return PlayerPrefs.GetInt(DMSTowerNUXCompleteKey, 0) == 1 || CommonServiceFactory.GetService<TowersManager>().HasAnyProgress; }
        set { PlayerPrefs.SetInt(DMSTowerNUXCompleteKey, value ? 1 : 0); }
    }
    
    public static bool HasFinishedDMSGameboardNUX
    {
        get { return PlayerPrefs.GetInt(DMSGameboardNUXCompleteKey, 0) == 1; }
        set { PlayerPrefs.SetInt(DMSGameboardNUXCompleteKey, value ? 1 : 0); }
    }

    public static bool HasFinishedBonusRollNUX
    {
        get { return PlayerPrefs.GetInt(BonusRollNUXCompleteKey, 0) == 1; }
        set { PlayerPrefs.SetInt(BonusRollNUXCompleteKey, value ? 1 : 0); }
    }
    
    public static bool HasFinishedPostBonusRollNUX
    {
        get { return PlayerPrefs.GetInt(PostBonusRollNUXCompleteKey, 0) == 1; }
        set { PlayerPrefs.SetInt(PostBonusRollNUXCompleteKey, value ? 1 : 0); }
    }

    public static bool AllowHardwareBack
    {
        // With no manager instance this reports true; otherwise it mirrors the instance flag.
        get { return _instance == null || _instance._allowHardwareBack; }
    }

    public static bool IsStartNewGameNUXReady
    {
		get {
			if(_instance != null)
			{
				// Fetches the overlay only when its service already exists, so checking this
				// before the overlay is registered just returns false.
				if(_instance._NUXVM == null && CommonServiceFactory.ServiceExists<NewUserExperienceOverlayViewModel>())
			        _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
				
				// Ready means the overlay is present and a "NewGame" highlight target has been
				// added.
				if (_instance._NUXVM != null && _instance._highlightTargetTransforms != null)
					return _instance._highlightTargetTransforms.ContainsKey("NewGame");
			}
            return false;
        }
    }

    /// <summary>
    /// Skips the step during the tutorial or once it is finished, fetches the overlay on first use,
    /// then transitions it in and shows the new game popup; the other popup steps follow the same
    /// pattern.
    /// </summary>
    public static void StartNewGameNUX()
    {
        if (!IsTutorial && !HasFinishedNewGameNUX)
        {
			if(_instance != null && _instance._NUXVM == null)
              _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
            
            if (_instance._NUXVM != null)
            {
                _instance._NUXVM.Transition();
                _instance._NUXVM.DisplayNewGamePopup();
            }
        }
    }

    /// <summary>
    /// Only hides the new game popups and does not set HasFinishedNewGameNUX, which is stored by
    /// CompleteFindaBuddyNUX, SetAllNuxComplete or the login handler; with popView false the
    /// overlay stays in place without its exit transition.
    /// </summary>
    public static void CompleteNewGameNUX(bool popView = true)
    {
        if (!IsTutorial && !HasFinishedNewGameNUX)
        {
			if(_instance != null && _instance._NUXVM == null)
				_instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
            
            _instance._NUXVM.HideShadesAndPopups();
            
            if (popView)
                _instance._NUXVM.TransitionOut();
        }
    }

    public static void StartFindaBuddyNUX()
    {
        if (!IsTutorial && !HasFinishedFindaBuddyNUX)
        {
            if (_instance._NUXVM == null)
                _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
            
            if (_instance._NUXVM != null)
            {
                _instance._NUXVM.Transition();
                _instance._NUXVM.DisplayPlayBuddyPopup();
            }
        }
    }

    /// <summary>
    /// The flags are saved before the overlay is touched, so they are stored even when no overlay
    /// view model can be fetched.
    /// </summary>
    public static void CompleteFindaBuddyNUX(bool popView = true)
    {
        if (!IsTutorial && !HasFinishedFindaBuddyNUX)
        {
            // avoid double showing New Game NUX
            HasFinishedNewGameNUX = true;
            
            HasFinishedFindaBuddyNUX = true;
            
            if (_instance._NUXVM == null)
                _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
            
            if (_instance._NUXVM != null)
            {
                _instance._NUXVM.HideShadesAndPopups();
                if (popView)
                    _instance._NUXVM.TransitionOut();
            }
        }
    }

    public static void StartBonusRollNUX()
    {
        if (!IsTutorial && !HasFinishedBonusRollNUX)
        {
            if (_instance._NUXVM == null)
                _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
            
            if (_instance._NUXVM != null)
            {
                _instance._NUXVM.Transition();
                _instance._NUXVM.DisplayFreeBonusRollPopup();
            }
        }
    }

    /// <summary>
    /// The flag is saved first and then the popups are hidden; with popView false the overlay is
    /// left without its exit transition.
    /// </summary>
    public static void CompleteBonusRollNUX(bool popView = true)
    {
        if (!IsTutorial && !HasFinishedBonusRollNUX)
        {
            HasFinishedBonusRollNUX = true;
            
            if (_instance._NUXVM == null)
                _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
            
            if (_instance._NUXVM != null)
            {
                _instance._NUXVM.HideShadesAndPopups();
                if (popView)
                    _instance._NUXVM.TransitionOut();
            }
        }
    }

    /// <summary>
    /// The inventory count is read on every call, before the tutorial and completion checks.
    /// </summary>
    public static void StartPostBonusRollNUX()
    {
        var count = CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity("BonusRoll");
        
        if (!IsTutorial && !HasFinishedPostBonusRollNUX)
        {
            // A player who already holds bonus rolls, for example a count of 2, gets no popup;
            // instead the bonus roll step is marked finished, and the post bonus roll flag stays
            // unset so a later call checks again.
            if (count > 0)
            {
                HasFinishedBonusRollNUX = true;
            }
            else
            {
                if (_instance._NUXVM == null)
                    _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
                
                if (_instance._NUXVM != null)
                {
                    _instance._NUXVM.Transition();
                    _instance._NUXVM.DisplayPostBonusRollPopup();
                }
            }
        }
    }

    public static void CompletePostBonusRollNUX(bool popView = true)
    {
        if (!IsTutorial && !HasFinishedPostBonusRollNUX)
        {
            HasFinishedPostBonusRollNUX = true;
            
            if (_instance._NUXVM == null)
                _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
            
            if (_instance._NUXVM != null)
            {
                _instance._NUXVM.HideShadesAndPopups();
                if (popView)
                    _instance._NUXVM.TransitionOut();
            }
        }
    }
    
    /// <summary>
    /// Unlike the overlay steps, the tower step is shown by setting a flag on the tower view model,
    /// if that service returns one.
    /// </summary>
    public static void StartDMSTowerNUX()
    {
        if (!IsTutorial && !HasFinishedDMSTowerNUX)
        {
            var dmsVM = CommonServiceFactory.GetService<DMSTowerViewModel>();
            if (dmsVM != null)
                dmsVM.ShowDMSTowerNUX = true;
        }
    }

    /// <summary>
    /// Stores the flag without checking IsTutorial, unlike CompleteDMSTowerNUX.
    /// </summary>
    public static void SetDMSTowerNUXComplete()
    {
        HasFinishedDMSTowerNUX = true;
    }

    /// <summary>
    /// Freezes the tower scroll view registered as "DMSChallengeButton"; HideDMSTowerNUX and
    /// CompleteDMSTowerNUX turn it back on, and if no such entry exists nothing happens.
    /// </summary>
    public static void DisableDMSTowerScrollRect()
    {
        var scrollRect = _instance.GetHighlightTargetScrollRect("DMSChallengeButton");
        if (scrollRect != null)
            scrollRect.enabled = false;
    }
    
    /// <summary>
    /// Re-enables scrolling and hides the tower step without storing completion, so
    /// StartDMSTowerNUX can show it again.
    /// </summary>
    public static void HideDMSTowerNUX(bool popView = true)
    {
        if (!IsTutorial && !HasFinishedDMSTowerNUX)
        {
            var dmsVM = CommonServiceFactory.GetService<DMSTowerViewModel>();
            var scrollRect = _instance.GetHighlightTargetScrollRect("DMSChallengeButton");
            if (scrollRect != null)
                scrollRect.enabled = true;

            if (dmsVM != null)
                dmsVM.ShowDMSTowerNUX = false;
        }
    }

    public static void CompleteDMSTowerNUX(bool popView = true)
    {
        
        if (!IsTutorial && !HasFinishedDMSTowerNUX)
        {
            SetDMSTowerNUXComplete();
            var scrollRect = _instance.GetHighlightTargetScrollRect("DMSChallengeButton");
            if (scrollRect != null)
                scrollRect.enabled = true;
            
            var dmsVM = CommonServiceFactory.GetService<DMSTowerViewModel>();
            if (dmsVM != null)
                dmsVM.ShowDMSTowerNUX = false;
        }
    }

    /// <summary>
    /// Gated by the gameboard flag rather than the tower flag, so tower data reaches the overlay
    /// only while the gameboard step is still pending.
    /// </summary>
    public static void LoadDMSTowerInfo(TowerInfoModel tower)
    {
        if (!IsTutorial && !HasFinishedDMSGameboardNUX)
        {
            if (_instance._NUXVM == null)
                _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
            
            if (_instance._NUXVM != null)
            {
                _instance._NUXVM.LoadDMSTower(tower);
            }
        }
    }

    /// <summary>
    /// Runs only when the gameboard view is on top of the root view stack, so calls made while
    /// another view is showing do nothing.
    /// </summary>
    public static void StartDMSGameboardNUX()
    {
        if (!IsTutorial && !HasFinishedDMSGameboardNUX && 
            CommonServiceFactory.GetService<RootViewStack>().Current == CommonServiceFactory.GetService<Views>().DMSGameBoardView) 
        {
            if (_instance._NUXVM == null)
                _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
            
            if (_instance._NUXVM != null)
            {
                _instance._NUXVM.Transition();
                _instance._NUXVM.DisplayDMSGameboardPopup();
            }
        }
    }
    
    public static void StartDMSGameboardFreshStartNUX()
    {
        if (!IsTutorial && !HasFinishedDMSGameboardFreshStart && 
            CommonServiceFactory.GetService<RootViewStack>().Current == CommonServiceFactory.GetService<Views>().DMSGameBoardView) 
        {
            // This step is shown and hidden by the gameboard view itself, not by the overlay view
            // model.
            CommonServiceFactory.GetService<Views>().DMSGameBoardView.TransitionFreshStartNux(true);
        }
    }
    
    /// <summary>
    /// Uses the same view check as the start call, so completing while another view is current
    /// leaves the flag unset.
    /// </summary>
    public static void CompleteDMSGameboardFreshStartNUX()
    {
        if (!IsTutorial && !HasFinishedDMSGameboardFreshStart && 
            CommonServiceFactory.GetService<RootViewStack>().Current == CommonServiceFactory.GetService<Views>().DMSGameBoardView) 
        {
            HasFinishedDMSGameboardFreshStart = true;
            CommonServiceFactory.GetService<Views>().DMSGameBoardView.TransitionFreshStartNux(false);
        }
    }

    public static void CompleteDMSGameboardNUX(bool popView = true)
    {
        if (!IsTutorial && !HasFinishedDMSGameboardNUX)
        {
            HasFinishedDMSGameboardNUX = true;

            if (_instance._NUXVM == null)
                _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
            
            if (_instance._NUXVM != null)
            {
                _instance._NUXVM.HideShadesAndPopups();
                if (popView)
                    _instance._NUXVM.TransitionOut();
            }
        }
    }

    /// <summary>
    /// The wait runs on the manager rather than on the caller, so it keeps going even if the given
    /// view model's object is disabled.
    /// </summary>
    public static void HideIfViewNotActive(ViewModel vm)
    {
        _instance.StartCoroutine(_instance.HideIfViewNotActiveCor(vm));
    }

    protected IEnumerator HideIfViewNotActiveCor(ViewModel vm)
    {
        var viewStack = CommonServiceFactory.GetService<RootViewStack>();
        // Waits while the given view is still on top or the stack is empty, then hides the shades
        // and popups without the overlay's exit transition.
        yield return new WaitWhile(() => viewStack.Current == vm || viewStack.Current == null);

        if (_instance._NUXVM == null)
            _instance._NUXVM = CommonServiceFactory.GetService<NewUserExperienceOverlayViewModel>();
        
        if (_instance._NUXVM != null)
        {
            _instance._NUXVM.HideShadesAndPopups();
        }
    }

    public RectTransform GetHighlightTargetTransform(string name)
    {
        RectTransform ret = null;
        // TryGetValue leaves ret null for an unknown name, so callers get null rather than an
        // exception.
        _highlightTargetTransforms.TryGetValue(name, out ret);
        return ret;
    }

	public  void AddHighlightTargetTransform(string name, RectTransform targetRect)
	{
		if (_highlightTargetTransforms == null)
			_highlightTargetTransforms = new Dictionary<string, RectTransform>();
		
        // Indexer assignment replaces any target already stored under the same name.
        _highlightTargetTransforms[name] = targetRect;
    }
    
    public void RemoveHighlightTargetTransform(string name)
    {
        // Removing a name that is not present does nothing.
        if (_highlightTargetTransforms.ContainsKey(name))
        {
            _highlightTargetTransforms.Remove(name);
        }
    }
    
    public ScrollRect GetHighlightTargetScrollRect(string name)
    {
        ScrollRect ret = null;
        _highlightTargetScrollRects.TryGetValue(name, out ret);
        return ret;
    }

    public  void AddHighlightTargetScrollRect(string name, ScrollRect targetRect)
    {
        // As with transforms, a second scroll rect added under the same name replaces the first.
        _highlightTargetScrollRects[name] = targetRect;
    }
    
    public void RemoveHighlightTargetScrollRect(string name)
    {
        if (_highlightTargetScrollRects.ContainsKey(name))
        {
            _highlightTargetScrollRects.Remove(name);
        }
    }
}
