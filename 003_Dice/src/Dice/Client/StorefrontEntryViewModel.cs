/*
 * Backs one store tile: SetData takes a StoreListing, maps its DisplayDetails Icon key to one of
 * fifteen sprites set in the Inspector, clears selection and refreshes all bindings. The other
 * properties format the listing's credit adjustments, prices and bonus for display, looking
 * commodities up in the commodity manifest. Selection changes go upward through Unity's
 * SendMessageUpwards as SelectListing or DeselectListing with the listing, so a parent list can
 * track the chosen entry.
 */
using System.Text;
using UnityEngine;
using RentaFen;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;

namespace Dice.Client
{
	public class StorefrontEntryViewModel : ViewModel
	{
		string _storefront;
		StoreListing _listing;

		[SerializeField]
		private Sprite _dumptruckOfRollsSprite;

		[SerializeField]
		private Sprite _basketOfRollsSprite;

		[SerializeField]
		private Sprite _scoopOfRollsSprite;

		[SerializeField]
		private Sprite _barrelOfRollsSprite;

		[SerializeField]
		private Sprite _pileOfRollsSprite;

		[SerializeField]
		private Sprite _handfulOfRollsSprite;

		[SerializeField]
		private Sprite _scratchersSmallSprite;

		[SerializeField]
		private Sprite _scratchersMediumSprite;

		[SerializeField]
		private Sprite _scratchersLargeSprite;

		[SerializeField]
		private Sprite _dumptruckOfDiamondsSprite;

		[SerializeField]
		private Sprite _basketOfDiamondsSprite;

		[SerializeField]
		private Sprite _scoopOfDiamondsSprite;

		[SerializeField]
		private Sprite _barrelOfDiamondsSprite;

		[SerializeField]
		private Sprite _pileOfDiamondsSprite;

		[SerializeField]
		private Sprite _handfulOfDiamondsSprite;

		bool _isSelected;
		private Sprite _icon;

		public StorefrontEntryViewModel()
		{
		}		

		public override void SetData(object data)
		{
			base.SetData(data);

			_listing = (StoreListing)data;
			// Reset first so a reused tile never keeps the previous listing's icon; an unknown or
			// missing key leaves it null.
			_icon = null;

			if (_listing != null && _listing.DisplayDetails != null)
			{
				string iconKey = null;
				if (_listing.DisplayDetails.TryGetValue("Icon", out iconKey))
				{
					if (iconKey == "DumptruckOfRolls")
					{
						_icon = _dumptruckOfRollsSprite;
					}
					else if (iconKey == "BasketOfRolls")
					{
						_icon = _basketOfRollsSprite;
					}
					else if (iconKey == "ScoopOfRolls")
					{
						_icon = _scoopOfRollsSprite;
					}
					else if (iconKey == "PileOfRolls")
					{
						_icon = _pileOfRollsSprite;
					}
					else if (iconKey == "BarrelOfRolls")
					{
						_icon = _barrelOfRollsSprite;
					}
					else if (iconKey == "HandfulOfRolls")
					{
						_icon = _handfulOfRollsSprite;
					}
					else if (iconKey == "DumptruckOfDiamonds")
					{
						_icon = _dumptruckOfDiamondsSprite;
					}
					else if (iconKey == "BasketOfDiamonds")
					{
						_icon = _basketOfDiamondsSprite;
					}
					else if (iconKey == "ScoopOfDiamonds")
					{
						_icon = _scoopOfDiamondsSprite;
					}
					else if (iconKey == "PileOfDiamonds")
					{
						_icon = _pileOfDiamondsSprite;
					}
					else if (iconKey == "BarrelOfDiamonds")
					{
						_icon = _barrelOfDiamondsSprite;
					}
					else if (iconKey == "HandfulOfDiamonds")
					{
						_icon = _handfulOfDiamondsSprite;
					}
					else if (iconKey == "ScratchersSmall")
					{
						_icon = _scratchersSmallSprite;
					}
					else if (iconKey == "ScratchersMedium")
					{
						_icon = _scratchersMediumSprite;
					}
					else if (iconKey == "ScratchersLarge")
					{
						_icon = _scratchersLargeSprite;
					}
				}
			}

			// Selection is cleared for new data without going through the IsSelected setter, so no
			// DeselectListing message is sent.
			_isSelected = false;
			this.RaisePropertyChanged(null, null);
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				_isSelected = value;
				// DontRequireReceiver keeps Unity from logging an error when no parent handles the
				// message.
				SendMessageUpwards(_isSelected ? "SelectListing" : "DeselectListing" , _listing, SendMessageOptions.DontRequireReceiver);
			}
		}

		public void Select()
		{
			IsSelected = true;
			RaisePropertyChanged("IsSelected", IsSelected);
		}

		public void SelectEntryIndex(int indexToSelect)
		{
			// Selects this tile only when the index matches the listing's OrdinalIndex, so calling
			// this on every tile with 2 selects the one at index 2 and deselects the rest, each
			// tile sending its own message.
			IsSelected = indexToSelect == _listing.OrdinalIndex;
			RaisePropertyChanged("IsSelected", IsSelected);
		}

		public Sprite Icon
		{
			get 
			{
				return _icon;
			}
		}

		public string ExtraCredits
		{
			get
			{
				string credits = null;
				
				// Adjustment 0 is the main credit that Quantity shows, so extra credits start at
				// index 1 and need at least two adjustments.
				if( _listing.Credit != null && 
					_listing.Credit.Adjustments.NullSafeCount() > 1)
				{
					for (int i = 1; i < _listing.Credit.Adjustments.Count; i++)
					{			
						string commodityKey = _listing.Credit.Adjustments[i].CommodityKey;
						var commodity = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest.GetCommodity(commodityKey);

						// Unknown commodities are skipped with a warning.
						if ( commodity == null )
						{
							Debug.LogWarning("Item provides credit for unrecognized CommodityKey [" + commodityKey + "]");
							continue;
						}
						
						// Scratchers are not supposed to be listed in this section as extra credits.
						// We talked about it with the design and because there are 2 scratchers 
						// with same key but different values the design decided that they want 
						// them in the "DisplaySection".
						if (commodity.CategoryKey == "Scratchers")
							continue;
						
						// With extras of 500 of A and 1 of B, the text is "+ 500 x A", a line
						// break, then " + B".
						if (credits == null)
						{
							credits = "+ " + GetCreditText(commodity, _listing.Credit.Adjustments[i]);
						}
						else
						{
							credits += "\n + " + GetCreditText(commodity, _listing.Credit.Adjustments[i]);
						}
					}	
				}

				return credits;
			}
		}

		private string GetCreditText(DiceCommodityDto commodity, LineItemAdjustmentDto adjustment)
		{
			string creditText = null;
			
			// Quantities above one get a grouped count, so 1500 becomes 1,500 x name in an English
			// culture; a quantity of one shows the name alone.
			if (adjustment.Quantity > 1)
			{	
				creditText = string.Format("{0:n0} x {1}", adjustment.Quantity, commodity.Name);
			}
			else
			{
				creditText = commodity.Name;
			}

			return creditText;
		}

		public bool HasExtraCreditsInfo
		{
			get
			{
				// Each read rebuilds the whole ExtraCredits text, manifest lookups included.
				return !string.IsNullOrEmpty(ExtraCredits);
			}
		}

		public string LocalizedPrice
		{
			get
			{
				return CommonServiceFactory.GetService<InAppPurchaseManager>().GetLocalizedPrice(_listing);
			}
		}

		public string OriginalPrice
		{
			get
			{
				// Shows the pre-sale price only when the first debit quantities of the sale and
				// original listings differ, and null otherwise so the view can hide it; both
				// debits need at least one adjustment.
				if (_listing.OriginalListing != null &&
					_listing.Debit != null &&
					_listing.OriginalListing.Debit != null &&
					_listing.OriginalListing.Debit.Adjustments[0].Quantity != _listing.Debit.Adjustments[0].Quantity )
				{
					return CommonServiceFactory.GetService<InAppPurchaseManager>().GetLocalizedPrice(_listing.OriginalListing);
				}
				else
				{
					return null;
				}
			}
		}
			
		public string SavingsText
		{
			get
			{
				string savings = null;

				// We are using "MORE!" as regular Option in here for now because we need a format for the view
				// and we could only get it working with that. As long as it does not need to be localized 
				// that should work great. Be careful if that changes!
				if (_listing.PercentBonus > 0.01f)
				{
					savings = 
						string.Format (LocalizationManager.GetString ("StorefrontPercentBonus", "{0}{1:0%}{2}\nMORE!", "Represents the percentage bonus shown on a storefront item."), "<size=+5>", _listing.PercentBonus, "</size>");
				}

				return savings;
			}
		}
			
		public string Quantity		
		{
			get
			{
				if (_listing.Credit != null && _listing.Credit.Adjustments.NullSafeCount() > 0)
				{
					int total = 0;
					var commodity = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest.GetCommodity(_listing.Credit.Adjustments[0].CommodityKey);
					// The first adjustment decides the mode: for scratchers, every scratchers
					// adjustment is summed, so quantities 3 and 5 give 8; otherwise only the first
					// quantity counts. The sprite always follows the first commodity key.
					if (commodity != null && commodity.CategoryKey == "Scratchers")
					{
						foreach(var adjustment in _listing.Credit.Adjustments)
						{
							commodity = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest.GetCommodity(adjustment.CommodityKey);
							if (commodity != null && commodity.CategoryKey == "Scratchers")
							{
								total += adjustment.Quantity;
							}
						}
					}
					else
					{
						total = _listing.Credit.Adjustments[0].Quantity;
					}

					return string.Format("{0:n0}{1}", total, CommodityStringHelper.GetSprite(_listing.Credit.Adjustments[0].CommodityKey, null, -5));
				}
				else
				{
					// A listing without credit adjustments shows a quantity of 1.
					return "1";
				}
			}
		}

		public bool IsOnSale
		{
			get
			{
				// A listing counts as on sale whenever it has an original listing, even when
				// OriginalPrice is null because the quantities match.
				return _listing.OriginalListing != null;
			}
		}

		public StoreListing Listing
		{
			get
			{
				return _listing;
			}
		}
	}
}
