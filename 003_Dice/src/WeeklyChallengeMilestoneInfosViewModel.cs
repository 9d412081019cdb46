/*
 * Defines one prize line and drives the milestone prize popup opened from the weekly challenge
 * lobby. SetScore is the entry point: it clears the granted layout flags and looks up the
 * milestone for the score. It then either loads the granted prize box content or, when the
 * milestone has no prize box id, asks the manager for placeholder category models. One layout flag
 * is set from the item count, and the matching GameObject in PrizeBoxLayout or
 * PrizeBoxPlaceholderLayout has its child views filled in order. Closing the popup clears the
 * lobby cell's static MilestonePressed flag so another milestone can be opened.
 */
using System.Collections.Generic;
using RentaFen;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Common.RecurringChallenges;
using TorneVik.Dice.Common;

/// <summary>
/// A quantity paired with a commodity key; the items of a prize box are handed to prize content
/// views through SetData.
/// </summary>
public class WeeklyChallengeMilestonePrizeContentModel
{
	public int quantity;
	public string CommodityKey;

	public WeeklyChallengeMilestonePrizeContentModel(int quantity, string commodityKey)
	{
		this.quantity = quantity;
		this.CommodityKey = commodityKey;
	}
}

public class WeeklyChallengeMilestoneInfosViewModel : ViewModel
{
	private int _score;
	private RecurringChallengeMilestoneDto _milestone;
	private List<WeeklyChallengeMilestonePrizeContentModel> _prizeBox;
	private WeeklyChallengeManager _weeklyChallengeManager;
	private bool _isPrizeGranted = false;
	private string _unlockText;
	private string _prizeTitle;

	public List<GameObject> PrizeBoxLayout;
	private bool _layout1 = false;
	private bool _layout2 = false;
	private bool _layout3 = false;
	private bool _layout4 = false;

	private bool _placeholderLayout1 = false;
	private bool _placeholderLayout2 = false;
	private bool _placeholderLayout3 = false;
	private bool _placeholderLayout4 = false;

	public List<GameObject> PrizeBoxPlaceholderLayout;
	private List<WeeklyChallengeMilestonePrizePlaceholderModel> _prizeCategory;

	public WeeklyChallengeMilestoneInfosViewModel()
	{

	}

	void OnLoaded()
	{
		// Registers itself so the lobby's ServiceExists check finds this popup. All four granted
		// layout flags start true until the first SetScore clears them.
		CommonServiceFactory.Register(this);
		_weeklyChallengeManager = CommonServiceFactory.GetService<WeeklyChallengeManager>();
		_milestone = null;
		_prizeBox = null;
		_isPrizeGranted = false;
		_layout1 = _layout2 = _layout3 = _layout4 = true;
	}

	void OnDisable()
	{
		WeeklyChallengeLobbyCellViewModel.MilestonePressed = false;
	}

	private void GetChallengeMilestonePrizeBox()
	{
		// With a prize box id, the placeholders are hidden and the box content is fetched, and a
		// null result leaves the prize ungranted with no granted layout shown. Without an id, the
		// placeholder categories are shown instead.
		if (_milestone.PrizeBoxId != null)
		{
			_placeholderLayout1 = _placeholderLayout2 = _placeholderLayout3 = _placeholderLayout4 = false;
			RaisePropertyChanged("PlaceholderLayout1", PlaceholderLayout1);
			RaisePropertyChanged("PlaceholderLayout2", PlaceholderLayout2);
			RaisePropertyChanged("PlaceholderLayout3", PlaceholderLayout3);
			RaisePropertyChanged("PlaceholderLayout4", PlaceholderLayout4);
			_prizeBox = _weeklyChallengeManager.GetMilestonePrizeBoxContent(_milestone.PrizeBoxId);
			if (_prizeBox != null)
			{
				_isPrizeGranted = true;
			}
			else
			{
				_isPrizeGranted = false;
			}
		}
		else
		{
			_isPrizeGranted = false;
			_prizeCategory = _weeklyChallengeManager.GetMilestonePrizeBoxPlaceHolderModels(_milestone);
			ShowPrizeBoxTypePlaceholders();
		}

		// The texts are raised after _isPrizeGranted is final, because UnlockText and PrizeTitle
		// branch on it.
		RaisePropertyChanged("PrizeTitle", PrizeTitle);
        RaisePropertyChanged("UnlockText", UnlockText);
        RaisePropertyChanged("IsMegaBox", IsMegaBox);
		RaisePropertyChanged("IsPrizeGranted", IsPrizeGranted);

		// Publishes the flags that SetScore cleared; SetPrizeLayoutContent then switches on the
		// one matching the prize count.
		RefreshLayouts();

		if (_isPrizeGranted)
		{
			SetPrizeLayoutContent();
		}
	}

	private void ShowPrizeBoxTypePlaceholders()
	{
		// Exactly one flag is true for 1 to 4 categories; any other count leaves all four false
		// and fills no slot.
		_placeholderLayout1 = _prizeCategory.Count == 1;
		_placeholderLayout2 = _prizeCategory.Count == 2;
		_placeholderLayout3 = _prizeCategory.Count == 3;
		_placeholderLayout4 = _prizeCategory.Count == 4;

		RaisePropertyChanged("PlaceholderLayout1", PlaceholderLayout1);
        RaisePropertyChanged("PlaceholderLayout2", PlaceholderLayout2);
        RaisePropertyChanged("PlaceholderLayout3", PlaceholderLayout3);
        RaisePropertyChanged("PlaceholderLayout4", PlaceholderLayout4);

		if (_prizeCategory.Count < 1 || _prizeCategory.Count > 4)
		{
			return;
		}
		// Layout lists are indexed by count minus one, so PrizeBoxPlaceholderLayout[0] holds the
		// one-item layout. Categories fill that layout's child views in order.
		GameObject prizeContentsLayout = PrizeBoxPlaceholderLayout[_prizeCategory.Count - 1];
		WeeklyChallengeMilestonePrizePlaceholderViewModel[] prizeContents = prizeContentsLayout.GetComponentsInChildren<WeeklyChallengeMilestonePrizePlaceholderViewModel>();

		int temp = 0;
		foreach (var prizeToSet in _prizeCategory)
		{
			prizeContents[temp].SetData(prizeToSet);
			temp++;
		}
	}

	private void RefreshLayouts()
	{
		RaisePropertyChanged("Layout1", Layout1);
        RaisePropertyChanged("Layout2", Layout2);
        RaisePropertyChanged("Layout3", Layout3);
        RaisePropertyChanged("Layout4", Layout4);
	}

	/// <summary>
	/// Picks PrizeBoxLayout[count - 1], so the prize box must hold 1 to 4 items, and sets the
	/// matching layout flag.
	/// </summary>
	private void SetPrizeLayoutContent()
	{
		//Find the layout object that matched the number of prizes here
		GameObject prizeContentsLayout = PrizeBoxLayout[_prizeBox.Count - 1];
		_layout1 = _prizeBox.Count == 1;
		_layout2 = _prizeBox.Count == 2;
		_layout3 = _prizeBox.Count == 3;
		_layout4 = _prizeBox.Count == 4;

		RefreshLayouts();

		//Get the prize display from the matched layout
		WeeklyChallengeMilestonePrizeContentViewModel[] prizeContents = prizeContentsLayout.GetComponentsInChildren<WeeklyChallengeMilestonePrizeContentViewModel>();

		// Without a vanity item, each child view takes the prize at the same position, so the
		// layout must not have more child views than there are prizes.
		var pos = 0;
		//Set the prize contents to the matched layout
		if (!_weeklyChallengeManager.DoesPrizeBoxContainVanityItem(_prizeBox))
		{
			foreach (var prizeToSet in prizeContents)
			{
				prizeToSet.SetData(_prizeBox[pos]);
				pos++;
			}
		}
		else
		{
			// With a vanity item, the child marked isVanityHolder gets the vanity prize and the
			// other children get the remaining prizes in order. Children beyond the prize count
			// keep their earlier data, and if there are several vanity prizes or holders, the last
			// one found is used.
			WeeklyChallengeMilestonePrizeContentViewModel vanityPrizeContent = null;
			WeeklyChallengeMilestonePrizeContentModel vanityPrize = null;
			var commonPrizeContents = new List<WeeklyChallengeMilestonePrizeContentViewModel>();
			var commonPrizes = new List<WeeklyChallengeMilestonePrizeContentModel>();


			foreach (var prizeContent in prizeContents)
			{
				if (prizeContent.isVanityHolder)
				{
					vanityPrizeContent = prizeContent;
				}
				else
				{
					commonPrizeContents.Add(prizeContent);
				}
			}

			foreach (var prize in _prizeBox)
			{
				if (_weeklyChallengeManager.IsPrizeVanityItem(prize))
				{
					vanityPrize = prize;
				}
				else
				{
					commonPrizes.Add(prize);
				}
			}
			if (vanityPrizeContent != null && vanityPrize != null)
			{
				vanityPrizeContent.SetData(vanityPrize);
			}
			foreach (var prizeContent in commonPrizeContents)
			{
				if (pos < commonPrizes.Count)
				{
					prizeContent.SetData(commonPrizes[pos]);
					pos++;
				}
			}

		}
	}

	private void DisableGrantedLayouts()
	{
		_layout1 = _layout2 = _layout3 = _layout4 = false;
	}

	/// <summary>
	/// The score selects the milestone through GetMilestone, and every bound property is refreshed
	/// from that milestone.
	/// </summary>
	public void SetScore(int score)
	{
		DisableGrantedLayouts();
		_score = score;
		_milestone = _weeklyChallengeManager.GetMilestone(_score);
		//_isPrizeGranted found here
		GetChallengeMilestonePrizeBox();

		RaisePropertyChanged("HeaderTitle", HeaderTitle);
	}

	public void HidePopup()
	{
		// Pops only when this popup is on top, so another view above it is not closed; the press
		// flag is cleared either way.
		if (CommonServiceFactory.GetService<RootViewStack>().Current == this)
		{
			CommonServiceFactory.GetService<RootViewStack>().Pop();
		}

		WeeklyChallengeLobbyCellViewModel.MilestonePressed = false;
	}

	#region [Getter Methods]

    public string UnlockText
    {
	    get
	    {
            if (_milestone != null)
            {
            	if (!IsPrizeGranted)
            	{
		            if (IsMegaBox)
            		{
            			// The score is wrapped in <b> rich-text tags before going into the
            			// localized format. There are four texts, locked or reached, each with a
            			// mega box variant.
            			return string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("WeeklyChallengeMilestoneUnlockTextMega"), "<b>" + _score + "</b>");
            		}
            		return string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("WeeklyChallengeMilestoneUnlockText"), "<b>" + _score + "</b>");
            	}

            	if (IsMegaBox)
            	{
            		return string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("WeeklyChallengeMilestoneReachedTextMega"), "<b>" + _score + "</b>");
            	}
            	return string.Format(Dice.Client.Modules.Localization.LocalizationManager.GetString("WeeklyChallengeMilestoneReachedText"), "<b>" + _score + "</b>");
            }
            return string.Empty;
        }
    }

	#endregion

	#region [Properties]

    public string PrizeTitle
    {
        get
        {
            if (_milestone != null)
            {
                if (!_isPrizeGranted)
                {
                    //Locked text
                    return Dice.Client.Modules.Localization.LocalizationManager.GetString("WeeklyChallengeLocked");
                }

                if (IsMegaBox)
                {
                    //Prize Title for Mega Box
                    return Dice.Client.Modules.Localization.LocalizationManager.GetString("WeeklyChallengeUnlockMega");
                }
                //Prize title for milestone
                return Dice.Client.Modules.Localization.LocalizationManager.GetString("WeeklyChallengeUnlockPrize");
            }
            return string.Empty;
        }
    }

	public string HeaderTitle
	{
		get
		{
			return Dice.Client.Modules.Localization.LocalizationManager.GetString("MilestonePrize");
		}
	}

	public RecurringChallengeDto Challenge
	{
		get { return _weeklyChallengeManager.CurrentChallenge; }
	}

	public bool IsMegaBox
	{
		// A mega box is a milestone above the challenge goal: with a goal of 1000, a score of 1500
		// is mega and 1000 is not.
		get { return _score > Challenge.Goal; }
	}

	public bool IsPrizeGranted
	{
		get { return _isPrizeGranted; }
	}

	public bool IsEnabled
	{
		get { return gameObject.activeInHierarchy; }
	}

	public bool Layout1
	{
		get { return _layout1; }
	}

	public bool Layout2
	{
		get { return _layout2; }
	}

	public bool Layout3
	{
		get { return _layout3; }
	}

	public bool Layout4
	{
		get { return _layout4; }
	}

	public bool PlaceholderLayout1
	{
		get { return _placeholderLayout1; }
	}

	public bool PlaceholderLayout2
	{
		get { return _placeholderLayout2; }
	}

	public bool PlaceholderLayout3
	{
		get { return _placeholderLayout3; }
	}

	public bool PlaceholderLayout4
	{
		get { return _placeholderLayout4; }
	}
	#endregion
}
