/*
 * Drives the first-run tutorial overlay. Each Display method fills in localized popup text and
 * sets a visibility flag bound to the view. It then either shades the whole screen or picks a
 * RectTransform to leave uncovered. While a target is set, Update resizes an upper and a lower
 * shade every frame so that only the target's strip stays visible. Button handlers hide everything
 * through HideShadesAndPopups and report the finished bonus-roll step to NewUserExperienceManager,
 * using _buttonRouteToStore to choose which step. The manager reference and text color are fetched
 * lazily by Initialize on the first Display or hide call.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TorneVik.Common;
using RentaFen;
using Dice.Client.Modules.UI;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using TorneVik.Dice.Common;
using Dice.Client;
using TorneVik.Client.Services;

public class NewUserExperienceOverlayViewModel: ViewModel
{
	/// <summary>
	/// The shades are sized only along the vertical axis: the upper one from the top (or below the
	/// header) down to the target, the lower one from the target down.
	/// </summary>
	[SerializeField]
	private RectTransform _upperShade;

	[SerializeField]
	private RectTransform _lowerShade;

	/// <summary>
	/// Supplies the full height that both shade sizes are measured against.
	/// </summary>
	[SerializeField]
	private RectTransform _totalShadeArea;


	/// <summary>
	/// The Display methods below pass each key and fallback pair together to
	/// LocalizationManager.GetString.
	/// </summary>
	private const string kNUXNewGameTitleLocalizationKey = "NUXNewGamePopupTitle";
	private const string kNUXNewGameTitleFallback = "Start a New Game!";
	private const string kNUXNewGameMessageLocalizationKey = "NUXNewGamePopupMessage";
	private const string kNUXNewGameMessageFallback = "Tap the new game button.";

	private const string kNUXOpenBuddyPopupTitleLocalizationKey = "NUXPlayBuddyPopupTitle";
	private const string kNUXOpenBuddyPopupTitleFallback = "Play with a new Buddy!";
	private const string kNUXOpenBuddyPopupMessageLocalizationKey = "NUXPlayBuddyPopupMessage";
	private const string kNUXOpenBuddyPopupMessageFallback = "Tap \"Find a Buddy for me\" to start a game with an online opponent.";

	private const string kNUXBonusRollPopupTitleLocalizationKey = "NUXBonusRollDialogTitle";
	private const string kNUXBonusRollPopupTitleFallback = "Free Bonus Roll!";
	private const string kNUXBonusRollPopupMessageLocalizationKey = "NUXBonusRollDialogMessage";
	private const string kNUXBonusRollPopupMessageFallback = "You get one free extra roll per game to increase your score.";
	private const string kNUXBonusRollButtonTextLocalizationKey = "NUXBonusRollButtonText";
	private const string kNUXBonusRollButtonTextFallback = "Keep Playing!";

	private const string kNUXPostBonusRollPopupTitleLocalizationKey = "NUXPostBonusRollDialogTitle";
	private const string kNUXPostBonusRollPopupTitleFallback = "Bonus Roll Used!";
	private const string kNUXPostBonusRollPopupMessageLocalizationKey = "NUXPostBonusRollDialogMessage";
	private const string kNUXPostBonusRollPopupMessageFallback = "Remember to use your extra roll every game.";
	private const string kNUXPostBonusRollButtonTextLocalizationKey = "NUXPostBonusRollButtonText";
	private const string kNUXPostBonusRollButtonTextFallback = "Get More!";
	
	/// <summary>
	/// This key has no fallback constant; both users pass null and format the result with a master
	/// name as argument.
	/// </summary>
	private const string kNUXDMSTowerPopupMessageLocalizationKey = "NUXDMSTowerDialogMessage";

	private const string kNUXDMSGameboardPopupMessageLocalizationKey = "NUXDMSGameboardDialogMessage";
	private const string kNUXDMSGameboardPopupMessageFallback = "Start playing, the <b>Dice Master</b> will play back instantly!";


	/// <summary>
	/// Color applied through ColorString to titles and messages; Initialize sets it, and it stays
	/// white if the theme entry is missing.
	/// </summary>
	private Color _mainTextColor;

	private NewUserExperienceManager _NUXManager;

	/// <summary>
	/// Created lazily by Update as a child of this overlay and moved onto the target each frame, so
	/// the target's position can be read in this overlay's local space.
	/// </summary>
	private RectTransform _relativeShadeTransform;
	/// <summary>
	/// Set by DisplayDMSTowerPopup and cleared by ClearShades; while true, Update starts the upper
	/// shade 80 units down.
	/// </summary>
	private bool _showHeader;

	#region New Game Dialog Properties

	/// <summary>
	/// Shared by the new-game and find-a-buddy popups; HideShadesAndPopups also reads it to decide
	/// whether to re-enable the FindABuddy scroll rect.
	/// </summary>
	private bool _showNewGameDialog;
	public bool ShowNewGameDialog
	{
		get
		{
			return _showNewGameDialog;
		}
		set
		{
			_showNewGameDialog = value;
			RaisePropertyChanged("ShowNewGameDialog", ShowNewGameDialog);
		}
	}

	#endregion

	#region Bonus Roll Dialog Properties

	private bool _showBonusRollPopup;
	public bool ShowBonusRollPopup
	{
		get
		{
			return _showBonusRollPopup;
		}
		set
		{
			_showBonusRollPopup = value;
			RaisePropertyChanged("ShowBonusRollPopup", ShowBonusRollPopup);
		}
	}

	#endregion

	#region DMS Tower Properties

	/// <summary>
	/// Set by both DMS popups; HideShadesAndPopups reads it to re-enable the DMSChallengeButton
	/// scroll rect.
	/// </summary>
	private bool _showUpperShadeDialog;
	public bool ShowUpperShadeDialog
	{
		get
		{
			return _showUpperShadeDialog;
		}
		set
		{
			_showUpperShadeDialog = value;
			RaisePropertyChanged("ShowUpperShadeDialog", ShowUpperShadeDialog);
		}
	}
	private bool _showDMSMasterImage;
	public bool ShowDMSMasterImage
	{
		get
		{
			return _showDMSMasterImage;
		}
		set
		{
			_showDMSMasterImage = value;
			RaisePropertyChanged("ShowDMSMasterImage", ShowDMSMasterImage);
		}
	}

	//These are all references to default data for the test branch of NUX 2.0.
	private string _firstDMSMasterName = "Onesie";
	private string _firstDMSMasterImageUrl = string.Empty;

	/// <summary>
	/// Set asynchronously by LoadDMSTower once the avatar sprite arrives.
	/// </summary>
	private Sprite _dmsMasterImage;
	public Sprite DMSMasterImage
	{
		get
		{
			return _dmsMasterImage;
		}
		set
		{
			_dmsMasterImage = value;
			RaisePropertyChanged("DMSMasterImage", DMSMasterImage);
		}
	}
	private string _dmsPopupMessage;
	public string DMSPopupMessage
	{
		get
		{
			return _dmsPopupMessage;
		}
		set
		{
			_dmsPopupMessage = value;
			RaisePropertyChanged("DMSPopupMessage", DMSPopupMessage);
		}
	}

	#endregion

	#region Bonus Roll Dialog Properties

	/// <summary>
	/// Boolean used to decide what screen the bonus roll dialog button sends the user to. If false, the button simply closes the popup. If true, it routes the user to the store.
	/// </summary>
	private bool _buttonRouteToStore = false;

	/// <summary>
	/// Initial values equal the bonus-roll fallbacks; both bonus Display methods overwrite all
	/// three fields.
	/// </summary>
	private string _bonusRollDialogTitle = "Free Bonus Roll!";
	public string BonusRollDialogTitle
	{
		get
		{
			return _bonusRollDialogTitle;
		}
		set
		{
			_bonusRollDialogTitle = value;
			RaisePropertyChanged("BonusRollDialogTitle", BonusRollDialogTitle);
		}
	}

	private string _bonusRollDialogMessage = "You get one free extra roll per game to increase your score.";
	public string BonusRollDialogMessage
	{
		get
		{
			return _bonusRollDialogMessage;
		}
		set
		{
			_bonusRollDialogMessage = value;
			RaisePropertyChanged("BonusRollDialogMessage", BonusRollDialogMessage);
		}
	}
	private string _bonusRollButtonText = "Keep Playing!";
	public string BonusRollButtonText
	{
		get
		{
			return _bonusRollButtonText;
		}
		set
		{
			_bonusRollButtonText = value;
			RaisePropertyChanged("BonusRollButtonText", BonusRollButtonText);
		}
	}

	/// <summary>
	/// Toggled by OnTapBonusRollHelp; HideShadesAndPopups leaves it as it is.
	/// </summary>
	private bool _showBonusRollHint;
	public bool ShowBonusRollHint
	{
		get
		{
			return _showBonusRollHint;
		}
		set
		{
			_showBonusRollHint = value;
			RaisePropertyChanged("ShowBonusRollHint", ShowBonusRollHint);
		}
	}
	#endregion

	#region Game Board Opponent Move Properties
	/// <summary>
	/// Title and message of the highlight popup used by both the new-game and find-a-buddy steps;
	/// the initial values match the new-game fallbacks.
	/// </summary>
	private string _highlightPopupTitle = "Start a New Game!";
	public string HighlightPopupTitle
	{
		get
		{
			return _highlightPopupTitle;
		}
		set
		{
			_highlightPopupTitle = value;
			RaisePropertyChanged("HighlightPopupTitle", HighlightPopupTitle);
		}
	}
	private string _highlightPopupMessage = "Tap the new game button.";
	public string HighlightPopupMessage
	{
		get
		{
			return _highlightPopupMessage;
		}
		set
		{
			_highlightPopupMessage = value;
			RaisePropertyChanged("HighlightPopupMessage", HighlightPopupMessage);
		}
	}

	#endregion

	/// <summary>
	/// The body runs only while _NUXManager is null, so the manager and color lookups happen once
	/// per instance.
	/// </summary>
	protected void Initialize()
	{
		if(_NUXManager == null)
		{
			_NUXManager = CommonServiceFactory.GetService<NewUserExperienceManager>();
			ColorDatabaseEntry textColorEntry = ColorDatabase.Asset.GetEntry("WBThemeColorDarkText");
			_mainTextColor = Color.white;
			if(textColorEntry != null)
			{
				_mainTextColor = textColorEntry.colorValue;
			}
		}
	}
		
	#region Button Actions

	/// <summary>
	/// Hides first, then marks the step done. With _buttonRouteToStore true (post-bonus popup) it
	/// completes the post step and opens the store page. With it false (free bonus popup) it
	/// completes the first bonus step only. The store is skipped when Views has no storefront.
	/// </summary>
	public void OnTapBonusDialogButton()
	{
		HideShadesAndPopups();
		if(_buttonRouteToStore)
		{
			NewUserExperienceManager.CompletePostBonusRollNUX(true);
			//Route to the store
			StorefrontViewModel storefrontViewModel = CommonServiceFactory.GetService<Views>().StorefrontView;
			if(storefrontViewModel != null)
			{
				storefrontViewModel.Show("BonusRollStore");
			}
		}
		else
		{
			NewUserExperienceManager.CompleteBonusRollNUX (true);
		}
	}
	/// <summary>
	/// Flips the hint on each tap, so two taps return it to its earlier state.
	/// </summary>
	public void OnTapBonusRollHelp()
	{
		ShowBonusRollHint = !ShowBonusRollHint;
		RaisePropertyChanged("ShowBonusRollHint", ShowBonusRollHint);
	}
	/// <summary>
	/// Makes the same completion choice as the dialog button but never opens the store, so closing
	/// still counts the step as done.
	/// </summary>
	public void OnTapCloseOverlay()
	{
		HideShadesAndPopups();
		if(_buttonRouteToStore)
		{
			NewUserExperienceManager.CompletePostBonusRollNUX(true);
		}
		else
		{
			NewUserExperienceManager.CompleteBonusRollNUX (true);
		}
	}


	#endregion
	#region Button Highlight
	/// <summary>
	/// Does nothing until HighlightRectTransform supplies a target. Each frame it copies the
	/// target's world position, pivot and sizeDelta onto the helper rect, then resizes the shades
	/// around it. Example with a 1920-high area, helper localPosition.y 600 and height 100: the
	/// upper shade becomes 1320 (1240 with the header) and the lower shade 500.
	/// </summary>
	void Update ()
	{
		RectTransform rectTransformTarget = _currentHighlightedRectTransform;

		if (rectTransformTarget != null)
		{

			// Created once and reused; SetParent with false keeps its local values, and its
			// position is overwritten just below anyway.
			if(_relativeShadeTransform == null)
			{
				GameObject newRect = new GameObject ("RelativeShadeRect", new Type[]{typeof(RectTransform)});
				_relativeShadeTransform = newRect.GetComponent<RectTransform> ();
				_relativeShadeTransform.SetParent (this.transform, false);
			}

			// Copying the world position makes localPosition below relative to this overlay, even
			// when the target sits under another parent.
			_relativeShadeTransform.transform.position = rectTransformTarget.position;
			_relativeShadeTransform.pivot = rectTransformTarget.pivot;


			_relativeShadeTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, rectTransformTarget.sizeDelta.x);
			_relativeShadeTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, rectTransformTarget.sizeDelta.y);

			if(_showHeader)
			{
				_upperShade.anchoredPosition = new Vector2(_upperShade.anchoredPosition.x, -80f);
				//Upper shade covers from the 80 pixel header (DMS Tower Popup) down to the target rect
				_upperShade.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, _totalShadeArea.rect.height - _relativeShadeTransform.localPosition.y - 80);
			}
			else
			{
				_upperShade.anchoredPosition = new Vector2(_upperShade.anchoredPosition.x, 0f);
				//Upper shade covers from the top of the screen down to the target rect
				_upperShade.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, _totalShadeArea.rect.height - _relativeShadeTransform.localPosition.y);
			}
			//Lower shade should cover from the bottom of the target rect to the bottom of the screen (0)
			_lowerShade.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, _relativeShadeTransform.localPosition.y - _relativeShadeTransform.rect.height);


		}
	}

	/// <summary>
	/// A non-null value turns on the per-frame shade layout in Update; ClearShades sets it back to
	/// null.
	/// </summary>
	private RectTransform _currentHighlightedRectTransform;

	/// <summary>
	/// Only stores the target; the shades move on the next Update, and null stops the layout
	/// without resizing the shades.
	/// </summary>
	public void HighlightRectTransform(RectTransform transformTarget)
	{
		_currentHighlightedRectTransform = transformTarget;
	}

	/// <summary>
	/// The upper shade is made 10% taller than the area (1000 becomes 1100) and the lower one
	/// collapses. If a highlight target is still set, the next Update resizes both again.
	/// </summary>
	public void ShadeEntireScreen()
	{
		//Size the upper shade rectTransform to cover the entire shaded screen along the y
		_upperShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _totalShadeArea.rect.height * 1.1f);
		//Size the lower shade rectTransform to be 0 size along the y
		_lowerShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0f);
	}

	/// <summary>
	/// Nulling the target first stops Update from resizing the shades this method collapses; the
	/// header offset is dropped too.
	/// </summary>
	public void ClearShades()
	{
		_currentHighlightedRectTransform = null;
		_upperShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0f);
		_lowerShade.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0f);
		_showHeader = false;
	}

	/// <summary>
	/// Only clears the shades; popup flags and disabled scroll rects stay as they are.
	/// </summary>
	public void HandleLandscapeSwitch()
	{
		ClearShades();
	}

	/// <summary>
	/// Registers this instance so that other code can get it through
	/// CommonServiceFactory.GetService.
	/// </summary>
	protected virtual void OnLoaded()
	{
		CommonServiceFactory.Register<NewUserExperienceOverlayViewModel>(this);
	}

	#endregion


	#region Debug Commands

	/// <summary>
	/// ContextMenu lets these be run from the inspector as well as from code; this one targets
	/// whatever the manager returns for "NewGame".
	/// </summary>
	[ContextMenu("DisplayNewGamePopup")]
	public void DisplayNewGamePopup()
	{
		if(_NUXManager == null)
		{
			Initialize();
		}
		ShowNewGameDialog = true;

		HighlightPopupTitle = LocalizationManager.GetString(kNUXNewGameTitleLocalizationKey, kNUXNewGameTitleFallback, "Appears on as the title on the popup highlighting the new game button").ColorString(_mainTextColor);
		HighlightPopupMessage = LocalizationManager.GetString(kNUXNewGameMessageLocalizationKey, kNUXNewGameMessageFallback, "Appears on as the message on the popup highlighting the new game button").ColorString(_mainTextColor);

		HighlightRectTransform(_NUXManager.GetHighlightTargetTransform("NewGame"));
	}
	/// <summary>
	/// Reuses the new-game flag and fields with find-a-buddy text. The list's scrolling is frozen
	/// and its content moved until HideShadesAndPopups turns scrolling back on.
	/// </summary>
	[ContextMenu("DisplayPlayBuddyPopup")]
	public void DisplayPlayBuddyPopup()
	{
		if(_NUXManager == null)
		{
			Initialize();
		}
		ShowNewGameDialog = true;

		HighlightPopupTitle = LocalizationManager.GetString(kNUXOpenBuddyPopupTitleLocalizationKey, kNUXOpenBuddyPopupTitleFallback, "Appears on as the title on the popup highlighting the find a buddy for me button").ColorString(_mainTextColor);
		HighlightPopupMessage = LocalizationManager.GetString(kNUXOpenBuddyPopupMessageLocalizationKey, kNUXOpenBuddyPopupMessageFallback, "Appears on the message on the popup highlighting the find a buddy for me button").ColorString(_mainTextColor);

		ScrollRect scrollRect = _NUXManager.GetHighlightTargetScrollRect ("FindABuddy");
		if (scrollRect != null)
		{
			//Disable scrolling
			scrollRect.enabled = false;
			//jump to the play tornevik button
			scrollRect.content.anchoredPosition = new Vector2 (scrollRect.content.anchoredPosition.x, 346f);

		}

		HighlightRectTransform(_NUXManager.GetHighlightTargetTransform("FindABuddy"));
	}
	/// <summary>
	/// Shades the whole screen with no cut-out; _buttonRouteToStore false makes the dialog button
	/// complete the first bonus step and just close. The button text is not passed through
	/// ColorString.
	/// </summary>
	[ContextMenu("DisplayFreeBonusRollPopup")]
	public void DisplayFreeBonusRollPopup()
	{
		if(_NUXManager == null)
		{
			Initialize();
		}
		ShowBonusRollPopup = true;

		BonusRollDialogTitle = LocalizationManager.GetString(kNUXBonusRollPopupTitleLocalizationKey, kNUXBonusRollPopupTitleFallback, "Appears on as the title on the popup explaining bonus rolls").ColorString(_mainTextColor);
		BonusRollDialogMessage = LocalizationManager.GetString(kNUXBonusRollPopupMessageLocalizationKey, kNUXBonusRollPopupMessageFallback, "Appears on the message on the popup explaining bonus rolls").ColorString(_mainTextColor);
		BonusRollButtonText = LocalizationManager.GetString(kNUXBonusRollButtonTextLocalizationKey, kNUXBonusRollButtonTextFallback, "Appears on the button on the popup explaining bonus rolls");

		ShadeEntireScreen();
		_buttonRouteToStore = false;
	}
	/// <summary>
	/// Uses the same popup with post-use text; _buttonRouteToStore true sends the dialog button to
	/// the store.
	/// </summary>
	[ContextMenu("DisplayPostBonusRollPopup")]
	public void DisplayPostBonusRollPopup()
	{
		if(_NUXManager == null)
		{
			Initialize();
		}
		ShowBonusRollPopup = true;

		BonusRollDialogTitle = LocalizationManager.GetString(kNUXPostBonusRollPopupTitleLocalizationKey, kNUXPostBonusRollPopupTitleFallback, "Appears on as the title on the popup after a bonus roll is used").ColorString(_mainTextColor);
		BonusRollDialogMessage = LocalizationManager.GetString(kNUXPostBonusRollPopupMessageLocalizationKey, kNUXPostBonusRollPopupMessageFallback, "Appears on the message on the popup after a bonus roll is used").ColorString(_mainTextColor);
		BonusRollButtonText = LocalizationManager.GetString(kNUXPostBonusRollButtonTextLocalizationKey, kNUXPostBonusRollButtonTextFallback, "Appears on the button on the popup explaining bonus rolls");

		ShadeEntireScreen();
		_buttonRouteToStore = true;
	}

	/// <summary>
	/// Turns on the header offset used by Update and formats the message with _firstDMSMasterName.
	/// A call after LoadDMSTower replaces the message set there. Scrolling of the challenge list
	/// stays frozen until HideShadesAndPopups.
	/// </summary>
	[ContextMenu("DisplayDMSTowerPopup")]
	public void DisplayDMSTowerPopup()
	{
		if(_NUXManager == null)
		{
			Initialize();
		}
		_showHeader = true;
		ShowUpperShadeDialog = true;
		ShowDMSMasterImage = true;

		DMSPopupMessage = string.Format(LocalizationManager.GetString(kNUXDMSTowerPopupMessageLocalizationKey, null, null), _firstDMSMasterName).ColorString(_mainTextColor);

		HighlightRectTransform(_NUXManager.GetHighlightTargetTransform("DMSChallengeButton"));
		ScrollRect scrollRect = _NUXManager.GetHighlightTargetScrollRect ("DMSChallengeButton");
		if (scrollRect != null)
		{
			//Disable scrolling
			scrollRect.enabled = false;
		}
	}
	/// <summary>
	/// Leaves _showHeader unchanged, so the upper shade starts at the top unless a tower popup set
	/// the header and no ClearShades ran since.
	/// </summary>
	[ContextMenu("DisplayDMSGameboardPopup")]
	public void DisplayDMSGameboardPopup()
	{
		if(_NUXManager == null)
		{
			Initialize();
		}
		ShowUpperShadeDialog = true;
		ShowDMSMasterImage = false;

		DMSPopupMessage = LocalizationManager.GetString(kNUXDMSGameboardPopupMessageLocalizationKey, kNUXDMSGameboardPopupMessageFallback, "Appears on the message on the popup when the user first starts a DMS game").ColorString(_mainTextColor);

		HighlightRectTransform(_NUXManager.GetHighlightTargetTransform("DMSRollButton"));
	}

	/// <summary>
	/// Scrolling is turned back on only while ShowNewGameDialog or ShowUpperShadeDialog is still
	/// true, so these checks must run before the flags are cleared below.
	/// </summary>
	[ContextMenu("HideShadesAndPopups")]
	public void HideShadesAndPopups()
	{
		if(_NUXManager == null)
		{
			Initialize();
		}
		if(ShowNewGameDialog)
		{
			ScrollRect scrollRect = _NUXManager.GetHighlightTargetScrollRect ("FindABuddy");
			if (scrollRect != null)
			{
				scrollRect.enabled = true;
			}
		}
		if(ShowUpperShadeDialog)
		{
			ScrollRect challengeScrollRect = _NUXManager.GetHighlightTargetScrollRect ("DMSChallengeButton");
			if (challengeScrollRect != null)
			{
				challengeScrollRect.enabled = true;
			}
		}
		// ClearShades also stops Update's layout; ShowDMSMasterImage and ShowBonusRollHint are not
		// reset here.
		ClearShades();

		ShowNewGameDialog = false;
		ShowBonusRollPopup = false;
		ShowUpperShadeDialog = false;
	}


	/// <summary>
	/// Reads only the first tier's first master challenge; if any link in that chain is null or
	/// empty, nothing changes. DMSMasterImage is set only when a sprite comes back, so an empty URL
	/// or a failed load keeps the earlier image. Unlike the Display methods, this message is not
	/// passed through ColorString.
	/// </summary>
	public void LoadDMSTower(TowerInfoModel tower)
	{
		if (tower != null
		    && tower.Tower != null
		    && tower.Tower.Tiers != null
		    && tower.Tower.Tiers.Length > 0
		    && tower.Tower.Tiers [0].MasterChallenges != null
		    && tower.Tower.Tiers [0].MasterChallenges.Length > 0
		    && tower.Tower.Tiers [0].MasterChallenges [0].Master != null)
		{

			DMSPopupMessage = string.Format (LocalizationManager.GetString (kNUXDMSTowerPopupMessageLocalizationKey, null, null),
				tower.Tower.Tiers [0].MasterChallenges [0].Master.Name);

			string avatarUrl = tower.Tower.Tiers [0].MasterChallenges [0].Master.AvatarPathLarge;

			if (!string.IsNullOrEmpty (avatarUrl))
			{
				CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(avatarUrl, delegate(Sprite texture)
					{
						if(texture != null)
						{
							DMSMasterImage = texture;
						}
					});
			}
		}
	}
	#endregion
}
