/*
 * Drives a six-cell scratch card screen: it lays out cell values for the current card, tracks
 * which cells the player has rubbed off, and once every required cell is showing it opens a result
 * pop-up and redeems the card through ScratchersManager. ResetScratcher fills the per-cell arrays
 * that the Cell properties read, and RefreshScratcher and RefreshPopUp push those values to the
 * bound UI with RaisePropertyChanged. The sketch pad's OnTargetCellHit event marks cells revealed
 * and calls ScratcherRevealed, which leads into ShowScratcherPopUp. Playing another card runs
 * CaptureScratcherImage, which snapshots the used card, resets, and asks UsedScratcherViewModel to
 * flip; ScratcherFlipComplete then reopens input. Flags such as _canScratch, _initialLoad and
 * _isFlipping are shared across these paths and combine in CanScratch and ShowScratchBlocker.
 */
using Dice.Client;
using Dice.Client.Modules.Localization;
using TorneVik.Dice.Common;
using TorneVik.Common;
using System.Collections;
using System.Collections.Generic;
using RentaFen;
using System.Linq;
using TorneVik.Client.Services;
using UnityEngine;
using UnityEngine.UI;
using System;


public class ScratcherViewModel : ViewModel {

	#region Private Members

	[SerializeField]
	GameObject _sketchStage;

	[SerializeField]
	SketchPad _sketchPad;

	[SerializeField]
	RawImage _usedScratcherImage;

	/// <summary>
	/// Anchor moved to the clamped pointer position by UpdateScratcherParticlePos so the scratch
	/// particles follow the finger.
	/// </summary>
	[SerializeField]
	Transform _particalEffectPos;

	/// <summary>
	/// Screen region that CaptureScratcherImage copies into _usedScratcherTexture.
	/// </summary>
	[SerializeField]
	RectTransform _scratcherArea;

	Sprite _howToPlayIcon;

	/// <summary>
	/// Snapshot of the finished card; CaptureScratcherImage destroys the previous texture before it
	/// allocates a new one.
	/// </summary>
	Texture2D _usedScratcherTexture;

	Camera _mainCamera;

	/// <summary>
	/// Guards RedeemScratcher so it runs only once per card, even though ShowScratcherPopUp runs
	/// again on every later cell hit; ResetScratcher sets it back to true.
	/// </summary>
	bool _canRedeemScratcher = true;

	bool _canScratch = true;

	int _commodityValue;

	/// <summary>
	/// Stays true until the first pointer press while scratching is allowed, and OnDisable sets it
	/// back to true; while set, the pop-up shows the "ran out of Scratchers" texts.
	/// </summary>
	bool _initialLoad = true;

	bool _isWinner;

	bool _showPopUp;

	bool _scratcherRevealed;

	bool _showUsedScratcherImage;

	/// <summary>
	/// Set for half a second each time the pop-up opens, so PlayAnotherScratcher and
	/// GetMoreScratchers ignore taps during that window.
	/// </summary>
	bool _popUpButtonLockout;

	bool _showWinningScratcherParticleEffect;

	bool _segueInProgress;

	bool _isScratching;

	/// <summary>
	/// Captured at redeem time as "exactly one card was owned before redeeming", and read by
	/// ShowScratchBlocker.
	/// </summary>
	bool _isLastScratcher;

	/// <summary>
	/// Updated from ConnectivityChangedEvent; PlayAnotherScratcher does nothing while this is
	/// false.
	/// </summary>
	bool _isOnline = true;

	bool _isHelpShowing;

	bool _isFlipping;

	bool _enableParticles;

	/// <summary>
	/// Per-cell arrays indexed 0 to 5, matching the sketch pad target indices and the CellOne
	/// through CellSix properties.
	/// </summary>
	int[] _cellValue = new int[6];

	string[] _cellCommodity = new string[6];

	bool[] _cellWinner = new bool[6];

	bool[] _cellRevealed = new bool[6];

	/// <summary>
	/// Marks the cells that must be uncovered before the card counts as revealed: the three winning
	/// cells on a winner, all six on a loser.
	/// </summary>
	bool[] _targetsNeededForCompletion = new bool[6];

	string _commodityKey = string.Empty;

	string _commodityDisplayName = string.Empty;

	/// <summary>
	/// Text color for every cell except the winning cells after the card is fully revealed, which
	/// use _winningColor.
	/// </summary>
	Color32 _commonColor = new Color32(255, 214, 0, 255);

	Color32 _winningColor = new Color32(243, 250, 255, 255);

	#endregion

	#region Overrides

	protected override void Start ()
	{
		// The camera is cached first because Update and CaptureScratcherImage convert between
		// screen and rect space with it, and ResetScratcher may run before either.
		_mainCamera = Camera.main;
		
		ResetScratcher();
		
		_howToPlayIcon = TorneVik.Common.CommonServiceFactory.GetService<StaticImages>().ScratcherHowToPlay;
		RaisePropertyChanged ("HowToPlayIcon", HowToPlayIcon);
		
		// An index outside 0 to 5 would throw on the array write below. Each hit re-runs the
		// completion check, so the pop-up appears as soon as the last required cell is uncovered.
		_sketchPad.OnTargetCellHit += (index) =>
		{
			_cellRevealed[index] = true;
			
			if (index == 0)
			{
				RaisePropertyChanged("CellOneRevealed", CellOneRevealed);
			}
			else if (index == 1)
			{
				RaisePropertyChanged("CellTwoRevealed", CellTwoRevealed);
			}
			else if (index == 2)
			{
				RaisePropertyChanged("CellThreeRevealed", CellThreeRevealed);
			}
			else if (index == 3)
			{
				RaisePropertyChanged("CellFourRevealed", CellFourRevealed);
			}
			else if (index == 4)
			{
				RaisePropertyChanged("CellFiveRevealed", CellFiveRevealed);
			}
			else if (index == 5)
			{
				RaisePropertyChanged("CellSixRevealed", CellSixRevealed);
			}
			
			ScratcherRevealed();
		};

		DomainEvents.RegisterDomainEventHandler<ConnectivityChangedEvent>((evt) =>
		{
			_isOnline = evt.IsOnline;
		});
	}

	/// <summary>
	/// Re-enables scratching and particles on the way out, so a screen left while the help side or
	/// the flip had disabled them comes back usable.
	/// </summary>
	public override void OnWillTransitionOut ()
	{
		base.OnWillTransitionOut ();
		
		_canScratch = true;
		_enableParticles = true;

		RaisePropertyChanged("EnableParticles", EnableParticles);
		RaisePropertyChanged("CanScratch", CanScratch);
		
		RaiseTrigger("ScratcherAnimReset");
	}

	#endregion

	#region Events

	/// <summary>
	/// Called by the UI Markup when this module is loaded.
	/// </summary>
	void OnLoaded()
	{	
		// Registered so that other code resolving ScratcherViewModel through CommonServiceFactory
		// gets this instance.
		TorneVik.Common.CommonServiceFactory.Register<ScratcherViewModel>(this);

		// Any change on the manager, such as the owned count or the current rewards, re-raises
		// every bound property, because many getters here read the manager directly.
		CommonServiceFactory.GetService<ScratchersManager>().OnPropertyChanged += (propertyName) => 
		{ 
			RaiseAllPropertiesChanged();
		};
	}
	
	/// <summary>
	/// Called when this GameObject is enabled
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		// The card is redrawn on every enable, so each time the screen opens it shows freshly
		// generated cell values.
		ResetScratcher();
		RaisePropertyChanged(null);
		_sketchStage.SetActive(true);
	}

	/// <summary>
	/// Called when this GameObject is disabled
	/// </summary>
	void OnDisable()
	{
		// Restores the initial state so the next open without scratchers shows the "ran out"
		// pop-up texts again.
		_initialLoad = true;
		TorneVik.Common.CommonServiceFactory.GetService<UsedScratcherViewModel>().ResetScratcherFlip();
		_sketchStage.SetActive(false);
	}
	
	/// <summary>
	/// Called when the game moves to the background on Android.
	/// </summary>
	/// <param name="pauseStatus">If <c>true</c> the game is about to move to the background.</param>
	void OnApplicationPause (bool pauseStatus)
	{
		// Acts only when going to the background while this view is live and visible; the card is
		// redrawn and the view is popped, so returning does not resume a half-scratched card.
		if (pauseStatus == true && this.isActiveAndEnabled && IsVisible == true)
		{
			ResetScratcher ();
			Dismiss ();
		}
	}
	
	/// <summary>
	/// Called when the transition in has begun.
	/// </summary>
	public override void HandleSegueBegin ()
	{
		base.HandleSegueBegin ();

		// Clears any scratching left on the pad before the incoming transition, and
		// TransitionComplete reads false until HandleSegueComplete.
		if (_sketchPad != null)
		{
			_sketchPad.Reset();
		}	
		
		_segueInProgress = true;
		RaisePropertyChanged("TransitionComplete", TransitionComplete);
	}

	/// <summary>
	/// Called when the transition in has completed.
	/// </summary>
	public override void HandleSegueComplete ()
	{
		base.HandleSegueComplete ();
		
		_segueInProgress = false;
		RaisePropertyChanged("TransitionComplete", TransitionComplete);
	}

	#endregion

	#region Properties
	
	/// <summary>
	/// Gets the current scratcher from ScratchersManager
	/// </summary>
	/// <value>The current scratcher.</value>
	public DiceCommodityDto CurrentScratcher 
	{
		get 
		{ 
			return CommonServiceFactory.GetService<ScratchersManager>().CurrentScratcher;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether user input is scratching.
	/// </summary>
	/// <value><c>true</c> if user input is scratching; otherwise, <c>false</c>.</value>
	public bool IsScratching 
	{
		get 
		{
			return _isScratching;
		}
		set 
		{
			// Raises only on an actual change, because Update assigns this every frame.
			if (value != _isScratching)
			{
				_isScratching = value;
				RaisePropertyChanged("IsScratching", value);
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether scratch blocker is showing.
	/// </summary>
	/// <value><c>true</c> if show scratch blocker; otherwise, <c>false</c>.</value>
	public bool ShowScratchBlocker 
	{
		get 
		{
			// Blocks input only while scratching is off, and only for a reason listed here.
			// Example: no scratchers left (CanScratch false), last card just used, not flipping,
			// help hidden and not initial load gives false, so no blocker is shown.
			return !CanScratch && (_isFlipping || !_isLastScratcher || _initialLoad || _isHelpShowing);
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance can scratch.
	/// </summary>
	/// <value><c>true</c> if it can scratch; otherwise, <c>false</c>.</value>
	public bool CanScratch 
	{
		get 
		{
			// Both the local flag and ownership must hold, so scratching stops when the owned
			// count reaches zero even if _canScratch is true.
			return _canScratch && HasScratchers;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this instance has scratchers.
	/// </summary>
	/// <value><c>true</c> if this instance has scratchers; otherwise, <c>false</c>.</value>	
	public bool HasScratchers
	{
		get 
		{
			return CommonServiceFactory.GetService<ScratchersManager>().NumScratchersOwned > 0;
		}
	}

	/// <summary>
	/// Gets a value indicating whether the scratcher is a winner.
	/// </summary>
	/// <value><c>true</c> if this instance is winner; otherwise, <c>false</c>.</value>
	public bool IsWinner {
		get
		{
			return _isWinner;
		}
	}

	/// <summary>
	/// Gets a value indicating whether the pop up is showing.
	/// </summary>
	/// <value><c>true</c> if this instance show pop up; otherwise, <c>false</c>.</value>
	public bool ShowPopUp
	{
		get
		{
			return _showPopUp;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this is an initial load.
	/// </summary>
	/// <value><c>true</c> if initial load; otherwise, <c>false</c>.</value>
	public bool InitialLoad 
	{
		get 
		{
			return _initialLoad;
		}
		set 
		{
			if (_initialLoad != value)
			{
				_initialLoad = value;
				RaisePropertyChanged("InitialLoad", value);
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether to show the used scratcher image.
	/// </summary>
	/// <value><c>true</c> if show used scratcher image; otherwise, <c>false</c>.</value>
	public bool ShowUsedScratcherImage
	{
		get
		{
			return _showUsedScratcherImage;
		}
		set
		{
			_showUsedScratcherImage = value;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether to enable particle effects.
	/// </summary>
	/// <value><c>true</c> if enable particles; otherwise, <c>false</c>.</value>
	public bool EnableParticles
	{
		get
		{
			return _enableParticles;
		}
	}
	
	#endregion
	
	#region Unity Methods
	
	/// <summary>
	/// Updates every frame to determine where user input is.
	/// </summary>
	void Update ()
	{
		// Convert mouse pos to local point in rect
		// http://forum.unity.com/threads/how-to-detect-the-position-of-the-mouse-cursor-on-a-gui-texture.90861/#post-691926
		
		// isPointerDown
		if (MojoApplication.Instance.Input.IsPointerDown && CanScratch)
		{
			RectTransform backing = _sketchPad.GetComponent<RectTransform> ();
			Vector2 mousePosition = MojoApplication.Instance.Input.PointerPos;
			Vector2 outPos;

			// Any press that is allowed to scratch ends the initial-load state, which changes
			// PrizeLabel and CallToActionLabel.
			InitialLoad = false;

			// Maps the pointer into the sketch pad's local space, then clamps x to stay 20 units
			// inside the left and right edges; IsScratching follows whether the conversion
			// succeeded.
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle (backing, mousePosition, _mainCamera, out outPos))
			{
				if (outPos.x < (backing.rect.xMin + 20f))
				{
					outPos.x = backing.rect.xMin + 20f;
				}

				if (outPos.x > (backing.rect.xMax - 20f))
				{
					outPos.x = backing.rect.xMax - 20f;
				}

				IsScratching = true;
			}
			else
			{
				IsScratching = false;
			}
		}
		else
		{
			IsScratching = false;
		}
	}

	/// <summary>
	/// Same pointer handling as Update, except the clamped point also moves the particle anchor.
	/// The emitter trigger is raised from the argument alone, whether or not the pointer is down.
	/// </summary>
	public void UpdateScratcherParticlePos(bool activateEmmitter)
	{
		if (MojoApplication.Instance.Input.IsPointerDown && CanScratch)
		{
			RectTransform backing = _sketchPad.GetComponent<RectTransform> ();
			Vector2 mousePosition = MojoApplication.Instance.Input.PointerPos;
			Vector2 outPos;
			
			InitialLoad = false;
			
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle (backing, mousePosition, _mainCamera, out outPos))
			{
				if (outPos.x < (backing.rect.xMin + 20f))
				{
					outPos.x = backing.rect.xMin + 20f;
				}
				
				if (outPos.x > (backing.rect.xMax - 20f))
				{
					outPos.x = backing.rect.xMax - 20f;
				}

				// Example: with a rect spanning x from -200 to 200, a pointer at local x 195 is
				// clamped to 180 before the anchor is placed.
				_particalEffectPos.localPosition = outPos;
				IsScratching = true;
			}
			else
			{
				IsScratching = false;
			}
		}
		else
		{
			IsScratching = false;
		}

		if (activateEmmitter)
		{
			RaiseTrigger("ScratcherParticleOn");
		}
		else
		{
			RaiseTrigger("ScratcherParticleOff");
		}
	}
	
	#endregion Unity Methods

	#region Public Methods

	/// <summary>
	/// Resets the scratcher's values and assigns new ones
	/// </summary>
	public void ResetScratcher()
	{
		IsScratching = false;

		// Without scratchers on a fresh open, no card is drawn; the pop-up opens with
		// _scratcherRevealed false, so the banner reads the "no scratchers" title.
		if(!HasScratchers && _initialLoad) 
		{
			_isWinner = false;
			_showPopUp = true;
			_scratcherRevealed = false;
			RefreshScratcher();
			RefreshPopUp();
			RaisePropertyChanged("ShowPopUp", ShowPopUp);
			_sketchPad.Reset();
			return;
		}

		_showPopUp = false;

		ScratchersManager scratchersManager = CommonServiceFactory.GetService<ScratchersManager>();

		// A card counts as a winner exactly when the manager holds rewards for it.
		_isWinner = CommonServiceFactory.GetService<ScratchersManager>().CurrentScratcherRewards == null ? false : true;
		RaisePropertyChanged("IsWinner", IsWinner);

		List<int> possibleValues = new List<int>(){ 1, 2, 5, 10, 20, 50, 100, 200 };

		Array.Clear(_cellValue, 0, _cellValue.Length);
		Array.Clear(_cellWinner, 0, _cellWinner.Length);
		// Values are cleared to 0 because 0 marks a free cell in the placement loops below.
		Array.Clear(_targetsNeededForCompletion, 0, _targetsNeededForCompletion.Length);

		if (scratchersManager.CurrentScratcherRewards != null)
		{
			// Fills _commodityValue, _commodityKey and _commodityDisplayName that the three
			// winning cells copy.
			GeneratePrizeData();

			int winValue = _commodityValue;
			
			// Random.Range with int arguments excludes the upper bound, so each pick here is an
			// index from 0 to 4.
			int random = UnityEngine.Random.Range(0,5);
			
			_cellValue[random] = winValue;
			_cellCommodity[random] = _commodityDisplayName;
			_cellWinner[random] = true;
			_targetsNeededForCompletion[random] = true;

			// The cell just written holds winValue, so this loop re-rolls until it lands on a free
			// cell. This needs winValue to be nonzero to tell taken cells from free ones.
			while (_cellValue[random] != 0)
			{
				random = UnityEngine.Random.Range(0,5);
			}

			_cellValue[random] = winValue;
			_cellCommodity[random] = _commodityDisplayName;
			_cellWinner[random] = true;
			_targetsNeededForCompletion[random] = true;
			
			while (_cellValue[random] != 0)
			{
				random = UnityEngine.Random.Range(0,5);
			}
			
			_cellValue[random] = winValue;
			_cellCommodity[random] = _commodityDisplayName;
			_cellWinner[random] = true;
			_targetsNeededForCompletion[random] = true;
			
			// The prize amount is taken out of the filler pool so no losing cell shows the same
			// number as the winning ones.
			possibleValues.Remove(winValue);

			for (int i = 0; i < _cellValue.Length; i++)
			{
				if (_cellValue[i] == 0)
				{
					_targetsNeededForCompletion[i] = false;

					// Drops every value already present at least twice, so no filler value can
					// reach three. Example: fills of 10 at cells 1 and 4 remove 10 before cell 5
					// picks.
					RemoveDuplicates<int>(_cellValue, ref possibleValues, 2);
					
					int rand = UnityEngine.Random.Range(0, possibleValues.Count);
					_cellValue[i] = possibleValues[rand];

					// Filler cells show the same commodity as the prize but with their own amount,
					// which gives them singular or plural names.
					_cellCommodity[i] = GetCommodityDisplayName(_commodityKey, _cellValue[i]);
				}
			}
		}
		else
		{
			// On a losing card all six cells must be uncovered, and the two-repeat cap from
			// RemoveDuplicates means no amount appears three times.
			for (int i = 0; i < _cellValue.Length; i++)
			{
				_targetsNeededForCompletion[i] = true;

				RemoveDuplicates<int>(_cellValue, ref possibleValues, 2);
			
				int rand = UnityEngine.Random.Range(0, possibleValues.Count);
				_cellValue[i] = possibleValues[rand];

				_cellCommodity[i] = GetCommodityDisplayName("BonusRoll", _cellValue[i]);
			}
		}

		for (int i = 0; i < _cellRevealed.Length; i++) {
			_cellRevealed[i] = false;
		}

		_enableParticles = true;
		_canScratch = true;
		_canRedeemScratcher = true;
		_scratcherRevealed = false;
		_showWinningScratcherParticleEffect = false;
		_showPopUp = false;
		_showUsedScratcherImage = false;
		_popUpButtonLockout = false;
		_segueInProgress = false;

		RefreshScratcher();
		// With nothing revealed yet and at least one target required, this leaves
		// _scratcherRevealed false.
		ScratcherRevealed();
		RaisePropertyChanged("ShowPopUp", ShowPopUp);

		_sketchPad.Reset();
	}

	/// <summary>
	/// Removes double values if in the list twice (as to not bomb the player with random doubles)
	/// Removes the value if a duplicate is found, therefore making this a non-unique option
	/// </summary>
	/// <param name="list">List.</param>
	/// <param name="possibleValues">Possible values.</param>
	/// <param name="maxRepeats">Max repeats.</param>
	void RemoveDuplicates<T>(IList<T> list, ref List<T> possibleValues, int maxRepeats) 
	{
		// Find all records with a count of 2 or more and remove the from the list of possible values
		var duplicates = list.GroupBy(x => x).Where(g => g.Count() >= maxRepeats).Select(y => new { Element = y.Key, Counter = y.Count() }).ToList();

		foreach (var dup in duplicates) 
		{
			if (dup.Counter >= maxRepeats) 
			{
				possibleValues.Remove (dup.Element);
			}
		}
	}

	/// <summary>
	/// Flips the scratcher back to the front
	/// </summary>
	public void ScratcherFlipComplete()
	{
		// Runs when the flip started by CaptureScratcherImage ends; clearing _isFlipping and
		// restoring _canScratch lifts the scratch blocker and hides the snapshot of the used card.
		_isFlipping = false;
		_canScratch = true;
		RaisePropertyChanged("ShowScratchBlocker", ShowScratchBlocker);

		_showUsedScratcherImage = false;
		_enableParticles = true;

		RaisePropertyChanged("CanScratch", CanScratch);
		RaisePropertyChanged("ShowUsedScratcherImage", ShowUsedScratcherImage);
		RaisePropertyChanged("EnableParticles", EnableParticles);
	}

	public string BannerTitle
	{
		get
		{
			// A revealed card chooses between win and lose; any unrevealed state, which the pop-up
			// shows only in the no-scratchers path, uses the "no scratchers" title.
			if (_scratcherRevealed)
			{
				if (IsWinner)
				{
					return LocalizationManager.GetString("ScratcherWinTitle", "CONGRATULATIONS!", "Title displayed on a winning scratcher.");
				}
				else
				{
					return LocalizationManager.GetString("ScratcherLoseTitle", "TRY AGAIN!", "Title displayed on a losing scratcher.");
				}
			}
			else
			{
				return LocalizationManager.GetString("NoScratchersTitle", "OH NO!", "Title displayed when you have no scratchers.");
			}
		}
	}
	

	/// <summary>
	/// Walks all reward adjustments and keeps the last one with a positive quantity. If none is
	/// positive, the previous prize fields are left unchanged. Callers must check that
	/// CurrentScratcherRewards is not null first.
	/// </summary>
	void GeneratePrizeData()
	{
		InventoryAdjustmentDto inventoryAdjustmentDto = CommonServiceFactory.GetService<ScratchersManager>().CurrentScratcherRewards;
		
		for (var i = 0; i < inventoryAdjustmentDto.Adjustments.Count; i++) 
		{
			int quantity = inventoryAdjustmentDto.Adjustments[i].Quantity;

			if (quantity > 0)
			{
				_commodityValue = quantity;
				_commodityKey = inventoryAdjustmentDto.Adjustments[i].CommodityKey;
				_commodityDisplayName = GetCommodityDisplayName(_commodityKey, _commodityValue);
			}
		}
	}

	/// <summary>
	/// Gets the display name of the commodity.
	/// </summary>
	/// <returns>The commodity display name.</returns>
	/// <param name="commodityKey">Commodity key.</param>
	/// <param name="quantity">Quantity.</param>
	string GetCommodityDisplayName(string commodityKey, int quantity)
	{
		// Quantities above 1 use the key plus "Plural", falling back to key plus "s"; 0 and 1 use
		// the singular. Example: ("BonusRoll", 3) looks up "BonusRollPlural" with default
		// "BonusRolls".
		if (commodityKey != "UnknownScratcher")
		{
			if (quantity > 1)
			{
				return LocalizationManager.GetString(commodityKey + "Plural", commodityKey + "s", "Display name for commodity " + commodityKey + " if more than one are awarded");
			}

			return LocalizationManager.GetString(commodityKey, commodityKey,  "Display name for commodity " + commodityKey);
		}

		if (quantity > 1)
		{
			return LocalizationManager.GetString("ScratcherWinDisplayNamePlural", "Scratchers", "Displayed as one of the rare rewards on a winning scratcher if more than one are awarded");
		}
		return LocalizationManager.GetString("ScratcherWinDisplayName", "Scratcher", "Displayed as one of the rare rewards on a winning scratcher");
	}

	public string PrizeLabel
	{
		get
		{
			// Read during RefreshPopUp. On a losing card this getter writes the prize fields to
			// BonusRoll with value 0, so the label shows that and the next winning reset must
			// regenerate them.
			if (_initialLoad)
			{
				return LocalizationManager.GetString("InitialNoScratchersPrize", "You ran out of Scratchers", "Prize text displayed when you have no scratchers and have not played one yet.");
			}
			else if (!IsWinner)
			{
				_commodityKey = "BonusRoll";
				_commodityDisplayName = GetCommodityDisplayName("BonusRoll", 0);
				_commodityValue = 0;
			}

			// Format slots: {0} is the commodity sprite markup, {1} the amount, {2} the localized
			// name chosen for that amount.
			return string.Format(LocalizationManager.GetString("ScratcherPrizeLabel", "YOU WON: <color=yellow>{0} {1}</color> {2}", "Prize label displayed on a used scratcher."), CommodityStringHelper.GetSprite(_commodityKey), _commodityValue, GetCommodityDisplayName(_commodityKey, _commodityValue));
		}
	}

	public string CallToActionLabel
	{
		get 
		{
			if (_initialLoad)
			{
				return LocalizationManager.GetString("InitialNoScratchersCallToAction", "Get more to play more!", "Call to action displayed when you have no scratchers and have not played one yet.");
			}

			// Reads the owned count at the moment the pop-up is refreshed, which in
			// ShowScratcherPopUp is before RedeemScratcher is called.
			if (HasScratchers)
			{
				if (IsWinner)
				{
					return LocalizationManager.GetString("HasScratcherWinCallToAction", "Press play again to WIN more!", "Call to action displayed on a winning scratcher when you have more scratchers.");
				}
				else
				{
					return LocalizationManager.GetString("HasScratcherLoseCallToAction", "Press play again for a new Scratcher!", "Call to action displayed on a losing scratcher when you have more scratchers.");
				}
			}
			else
			{
				return LocalizationManager.GetString("NoScratcherWinLoseCallToAction", "Press get more to try again!", "Call to action displayed on a losing or winning scratcher when you have more scratchers.");
			}
		}
	}

	public int ScratcherCount
	{
		get
		{
			return CommonServiceFactory.GetService<ScratchersManager>().NumScratchersOwned;
		}
	}

	public int CellOneValue
	{
		get
		{
			return _cellValue[0];
		}
	}

	public int CellTwoValue
	{
		get
		{
			return _cellValue[1];
		}
	}
	
	public int CellThreeValue
	{
		get
		{
			return _cellValue[2];
		}
	}
	
	public int CellFourValue
	{
		get
		{
			return _cellValue[3];
		}
	}
	
	public int CellFiveValue
	{
		get
		{
			return _cellValue[4];
		}
	}

	public int CellSixValue
	{
		get
		{
			return _cellValue[5];
		}
	}

	public string CellOneCommodity
	{
		get
		{
			return _cellCommodity[0];
		}
	}
	
	public string CellTwoCommodity
	{
		get
		{
			return _cellCommodity[1];
		}
	}
	
	public string CellThreeCommodity
	{
		get
		{
			return _cellCommodity[2];
		}
	}
	
	public string CellFourCommodity
	{
		get
		{
			return _cellCommodity[3];
		}
	}
	
	public string CellFiveCommodity
	{
		get
		{
			return _cellCommodity[4];
		}
	}

	public string CellSixCommodity
	{
		get
		{
			return _cellCommodity[5];
		}
	}
	
	
	public Color32 CellOneTextColor
	{
		get
		{
			// Winning cells switch color only after the whole card counts as revealed, so the
			// color cannot give away a winner early.
			return (_cellWinner[0] && _scratcherRevealed) ? _winningColor : _commonColor;
		}
	}
	
	public Color32 CellTwoTextColor
	{
		get
		{
			return (_cellWinner[1] && _scratcherRevealed) ? _winningColor : _commonColor;
		}
	}
	
	public Color32 CellThreeTextColor
	{
		get
		{
			return (_cellWinner[2] && _scratcherRevealed) ? _winningColor : _commonColor;
		}
	}
	
	public Color32 CellFourTextColor
	{
		get
		{
			return (_cellWinner[3] && _scratcherRevealed) ? _winningColor : _commonColor;
		}
	}
	
	public Color32 CellFiveTextColor
	{
		get
		{
			return (_cellWinner[4] && _scratcherRevealed) ? _winningColor : _commonColor;
		}
	}
	
	public Color32 CellSixTextColor
	{
		get
		{
			return (_cellWinner[5] && _scratcherRevealed) ? _winningColor : _commonColor;
		}
	}

	public bool CellOneRevealed
	{
		get
		{
			return _cellRevealed[0];
		}
	}

	public bool CellTwoRevealed
	{
		get
		{
			return _cellRevealed[1];
		}
	}

	public bool CellThreeRevealed
	{
		get
		{
			return _cellRevealed[2];
		}
	}

	public bool CellFourRevealed
	{
		get
		{
			return _cellRevealed[3];
		}
	}

	public bool CellFiveRevealed
	{
		get
		{
			return _cellRevealed[4];
		}
	}

	public bool CellSixRevealed
	{
		get
		{
			return _cellRevealed[5];
		}
	}
	
	public void ScratcherRevealed()
	{
		// The card counts as revealed when every cell flagged in _targetsNeededForCompletion has
		// been hit; cells that are not required do not matter.
		bool scratcherRevealed = true;

		for (int i = 0; i < _targetsNeededForCompletion.Length; i++)
		{
			if (_targetsNeededForCompletion[i] && !_cellRevealed[i])
			{
				scratcherRevealed = false;
			}
		}

		if (scratcherRevealed)
		{
			_scratcherRevealed = true;
			// Runs on every hit after completion as well; the redeem inside is guarded by
			// _canRedeemScratcher.
			ShowScratcherPopUp();
		}
		else
		{
			_scratcherRevealed = false;
		}
	}
	
	public void ShowScratcherPopUp()
	{
		// The pop-up is shown and its buttons locked before the labels are refreshed, so the first
		// bound values already show the locked state.
		_showPopUp = true;
		_popUpButtonLockout = true;

		RefreshScratcher();
		RefreshPopUp();

		if (_scratcherRevealed && _canRedeemScratcher)
		{
			if (IsWinner)
			{
				_showWinningScratcherParticleEffect = true;
				RaiseTrigger("WinningScratcherAudio");
				RaisePropertyChanged("ShowWinningScratcherParticleEffect", ShowWinningScratcherParticleEffect);
			}

			// Sampled before redeeming, so the value is true when the card being redeemed is the
			// last one owned.
			_isLastScratcher = CommonServiceFactory.GetService<ScratchersManager>().NumScratchersOwned == 1 ? true : false;
			_canRedeemScratcher = false;

			CommonServiceFactory.GetService<ScratchersManager>().RedeemScratcher();
		}

		_enableParticles = false;
		RaisePropertyChanged("EnableParticles", EnableParticles);

		// The half-second unlock runs as a coroutine started through MojoApplication.
		MojoApplication.StartApplicationCoroutine(UnlockPopUpButton());
	}

	IEnumerator UnlockPopUpButton()
	{
		yield return new WaitForSeconds(0.5f);

		_popUpButtonLockout = false;
		RaisePropertyChanged("PopUpButtonLockout", PopUpButtonLockout);
	}

  	public bool ShowWinningScratcherParticleEffect
  	{
  		get
  		{
  			return _showWinningScratcherParticleEffect;
  		}
  	}

  	public bool PopUpButtonLockout 
  	{
  		get 
  		{
  			return _popUpButtonLockout;
  		}
  	}
	
	/// <summary>
	/// Dismiss the current module
	/// </summary>
	public void Dismiss()
	{
		RootViewStack rootViewStack = CommonServiceFactory.GetService<RootViewStack>();

		// Pops only when this view is on top, so a call while another view covers it leaves the
		// stack alone.
		if (rootViewStack.Current == this)
		{
			CommonServiceFactory.GetService<RootViewStack>().Pop();
		}
	}

	/// <summary>
	/// Shows the how to play module, dims the background
	/// </summary>
	public void HowToPlay()
	{
		// Scratching is turned off before the flip to the help side, and CanScratch is raised
		// before ShowScratchBlocker because the blocker depends on it.
		_canScratch = false;
		_enableParticles = false;
		_isHelpShowing = true;
		RaisePropertyChanged("CanScratch", CanScratch);
		RaisePropertyChanged("EnableParticles", EnableParticles);
		RaisePropertyChanged("ShowScratchBlocker", ShowScratchBlocker);

		// Triggers the flipping of the back of the GameObject
		RaiseTrigger ("ScratcherFlipToBack");
	}

	/// <summary>
	/// Hides the how to play module, removes the dim from the background
	/// </summary>
	public void BackToScratcher()
	{
		// Mirrors HowToPlay: scratching returns and the blocker clears unless another of its
		// conditions still holds.
		_canScratch = true;
		_enableParticles = true;
		_isHelpShowing = false;
		RaisePropertyChanged("CanScratch", CanScratch);
		RaisePropertyChanged("EnableParticles", EnableParticles);
		RaisePropertyChanged("ShowScratchBlocker", ShowScratchBlocker);

		// Flips the GameObject back to front
		RaiseTrigger ("ScratcherFlipToFront");
	}

	public Sprite HowToPlayIcon
	{
		get
		{
			return _howToPlayIcon;
		}
	}

	/// <summary>
	/// Re-raises all 24 per-cell properties, since reset and reveal change the arrays directly
	/// without notification.
	/// </summary>
	void RefreshScratcher()
	{
		// Cell Revealed
		RaisePropertyChanged("CellOneRevealed", CellOneRevealed);
		RaisePropertyChanged("CellTwoRevealed", CellTwoRevealed);
		RaisePropertyChanged("CellThreeRevealed", CellThreeRevealed);
		RaisePropertyChanged("CellFourRevealed", CellFourRevealed);
		RaisePropertyChanged("CellFiveRevealed", CellFiveRevealed);
		RaisePropertyChanged("CellSixRevealed", CellSixRevealed);

		// Text Color
		RaisePropertyChanged("CellOneTextColor", CellOneTextColor);
		RaisePropertyChanged("CellTwoTextColor", CellTwoTextColor);
		RaisePropertyChanged("CellThreeTextColor", CellThreeTextColor);
		RaisePropertyChanged("CellFourTextColor", CellFourTextColor);
		RaisePropertyChanged("CellFiveTextColor", CellFiveTextColor);
		RaisePropertyChanged("CellSixTextColor", CellSixTextColor);

		// Commodity
		RaisePropertyChanged("CellOneCommodity", CellOneCommodity);
		RaisePropertyChanged("CellTwoCommodity", CellTwoCommodity);
		RaisePropertyChanged("CellThreeCommodity", CellThreeCommodity);
		RaisePropertyChanged("CellFourCommodity", CellFourCommodity);
		RaisePropertyChanged("CellFiveCommodity", CellFiveCommodity);
		RaisePropertyChanged("CellSixCommodity", CellSixCommodity);

		// Values
		RaisePropertyChanged("CellOneValue", CellOneValue);
		RaisePropertyChanged("CellTwoValue", CellTwoValue);
		RaisePropertyChanged("CellThreeValue", CellThreeValue);
		RaisePropertyChanged("CellFourValue", CellFourValue);
		RaisePropertyChanged("CellFiveValue", CellFiveValue);
		RaisePropertyChanged("CellSixValue", CellSixValue);
	}

	void RefreshPopUp()
	{
		RaisePropertyChanged("BannerTitle", BannerTitle);
		RaisePropertyChanged("PrizeLabel", PrizeLabel);
		RaisePropertyChanged("CallToActionLabel", CallToActionLabel);
		RaisePropertyChanged("ShowPopUp", ShowPopUp);
		RaisePropertyChanged("PopUpButtonLockout", PopUpButtonLockout);
	}

	IEnumerator CaptureScratcherImage() 
	{
		// Waits for the end of the frame so the card is fully rendered before ReadPixels copies
		// from the screen.
		yield return new WaitForEndOfFrame();
		
		Vector3[] screenpos = new Vector3[4];
		// GetWorldCorners orders the corners bottom-left, top-left, top-right, bottom-right, so
		// [0] and [2] bound the rect.
		_scratcherArea.GetWorldCorners(screenpos);
		
		for (int i = 0; i < screenpos.Length; i++)
		{
			screenpos[i] = RectTransformUtility.WorldToScreenPoint(_mainCamera, screenpos[i]);
		}
		
		Destroy(_usedScratcherTexture);
		// Size uses whole pixels inside the bounds. Example: left 100.4 and right 500.7 give 500 -
		// 101 = 399 pixels wide.
		_usedScratcherTexture = new Texture2D((int)(Mathf.Floor(screenpos[2].x) - Mathf.Ceil(screenpos[0].x)), (int)(Mathf.Floor(screenpos[2].y) - Mathf.Ceil(screenpos[0].y)));
		
		Rect rect = new Rect(Mathf.Ceil(screenpos[0].x), screenpos[0].y, Mathf.Floor(screenpos[2].x) - Mathf.Ceil(screenpos[0].x), Mathf.Floor(screenpos[2].y) - Mathf.Ceil(screenpos[0].y));
		_usedScratcherTexture.ReadPixels(rect, 0, 0);
		_usedScratcherTexture.Apply();

		// Input is frozen and the snapshot shown over the card while the values change behind it.
		_canScratch = false;
		_enableParticles = false;
		RaisePropertyChanged("EnableParticles", EnableParticles);
		RaisePropertyChanged("CanScratch", CanScratch);
		RaisePropertyChanged("UsedScratcher", UsedScratcher);
		_showUsedScratcherImage = true;
		RaisePropertyChanged("ShowUsedScratcherImage", ShowUsedScratcherImage);

		// Wait for assignment of new values
		yield return new WaitForSeconds(0.5f);

		// ResetScratcher sets _canScratch back to true, so it is cleared again right after to keep
		// input blocked during the flip.
		ResetScratcher();
		_canScratch = false;
		// Flip scratcher
		UsedScratcherViewModel usedScratcher = CommonServiceFactory.GetService<UsedScratcherViewModel>();
		usedScratcher.FlipScratcher();
		// Stays true until ScratcherFlipComplete clears it, and keeps the scratch blocker up
		// meanwhile.
		_isFlipping = true;
		RaisePropertyChanged("ShowScratchBlocker", ShowScratchBlocker);
	}

	public Texture2D UsedScratcher
	{
		get 
		{
			return _usedScratcherTexture;
		}
	}

	/// <summary>
	/// Play another scratcher from used scratcher pop up
	/// </summary>
	public void PlayAnotherScratcher()
	{
		// Ignored during the pop-up lockout and while offline; otherwise the pop-up hides and the
		// capture, reset and flip sequence starts on this object.
		if (_popUpButtonLockout || !_isOnline) return;

		_showPopUp = false;
		RaisePropertyChanged("ShowPopUp", ShowPopUp);
		StartCoroutine(CaptureScratcherImage());
	}

	public void GetMoreScratchers()
	{
		// Only the lockout is checked here; the view is dismissed first, then the store opens on
		// its "ScratchersStore" page if a storefront view exists.
		if (_popUpButtonLockout) return;
		
		Dismiss ();
		
		StorefrontViewModel storefrontViewModel = CommonServiceFactory.GetService<Views>().StorefrontView;
		
		if (storefrontViewModel != null)
		{
			storefrontViewModel.Show("ScratchersStore");  
		}
	}

	/// <summary>
	/// Gets a value indicating whether transition to and from the module has completed.
	/// </summary>
	/// <value><c>true</c> if transition is complete; otherwise, <c>false</c>.</value>
	public bool TransitionComplete
	{
		get
		{
			return !_segueInProgress;
		}
	}
	
	#endregion
}
