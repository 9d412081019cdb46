/*
 * Listens for purchase-credited domain events, keeps the inventory adjustments they carry and
 * pushes itself onto the root view stack so the player sees what was granted. ItemsAddedText turns
 * those adjustments into lines of "quantity sprite" text. It resolves each commodity key to a
 * sprite, falling back to a scratcher sprite or the commodity's category sprite, and sums
 * quantities that end up with the same sprite. Dismiss pops the view and announces the dismissal.
 * The simulateIAP debug command builds a one-item event and raises it, so it takes the same path
 * as a real purchase.
 */
using System.Collections.Generic;
using System.Text;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client
{
	public class PurchaseThanksViewModel : RentaFen.ViewModel
	{
		/// <summary>
		/// Set only by the event handler in Start, and replaced by each event rather than merged;
		/// while it is null, ItemsAddedText returns null.
		/// </summary>
		private InventoryAdjustmentDto _adjustments;

	    public PurchaseThanksViewModel() : base() {}

		protected override void Start()
		{
			base.Start();
			DomainEvents.RegisterDomainEventHandler<PurchaseCreditedEvent>(evt =>
			{
                _adjustments = evt.Adjustments;
                // The field is overwritten before this check, so an empty event still replaces the
                // previous adjustments, but it only logs and never pushes the view.
                if (_adjustments == null || _adjustments.Adjustments.NullSafeAny() == false)
                {
                    Debug.LogWarning("PurchaseCreditedEvent had no adjustments to show");
                }
                else
                {
				    // Bindings are refreshed before the push so the view opens with the new
				    // ItemsAddedText rather than the previous purchase's text.
				    RaiseAllPropertiesChanged();
				    CommonServiceFactory.GetService<RootViewStack>().Push(this);
                }

			});

			// The object starts hidden; the handler registered above stays in place, so a later
			// event can still push it.
			gameObject.SetActive(false);
		}

		public void Dismiss()
		{
			CommonServiceFactory.GetService<RootViewStack>().Pop();
			DomainEvents.Raise(new PurchaseThanksPromptDismissEvent());
		}

	    public string ItemsAddedText
	    {
	        get
	        {
	            string description = null;

                if (_adjustments != null && _adjustments.Adjustments != null)
                {
                    // Filter out nulls and merge amounts to be added together if the 
                    // names are the same
                    var addedItems = new Dictionary<string, int>();
                    for (int i = 0; i < _adjustments.Adjustments.Count; ++i)
                    {
                        var item = _adjustments.Adjustments[i];

                        // Only positive quantities are listed; zero or negative line items are
                        // skipped.
                        if (item.Quantity > 0)
                        {
                            // Support Scratchers!
                            string SpriteName = CommodityStringHelper.GetSprite(item.CommodityKey);
                            // No direct sprite for the key, so the commodity manifest is consulted
                            // to pick a fallback sprite.
                            if (string.IsNullOrEmpty(SpriteName))
                            {
                                var commodity = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest.GetCommodity(item.CommodityKey);
                                if (commodity != null)
                                {
                                    // HACK: We're dealing with dynamic scratchers here which don't register correctly in the ScratchersManager
                                    if (commodity.UnknownScratcher == true)
                                    {
                                        SpriteName = CommodityStringHelper.GetSprite("Scratcher");
                                    }
                                    else if (CommonServiceFactory.GetService<ScratchersManager>().IsScratcher(commodity.Key))
                                    {
                                        SpriteName = CommodityStringHelper.GetSprite("Scratcher");
                                    }
                                    else
                                    {
                                        var categoryKey = commodity.CategoryKey;
                                        // Commodities in the same category share a sprite, so they
                                        // are merged into one line below.
                                        SpriteName = CommodityStringHelper.GetSprite(categoryKey);
                                    }
                                }
                                else
                                {
                                    // SpriteName stays empty here, so this line item is left out
                                    // of the text.
                                    Debug.LogWarning("Commodity not found for [" + item.CommodityKey + "]");
                                }
                            }

                            if (string.IsNullOrEmpty(SpriteName) == false)
                            {
                                int quantity = 0;
                                // Example: items A with quantity 2 and B with quantity 3 that both
                                // resolve to sprite S give one entry S = 5, shown as a single
                                // line.
                                if (addedItems.ContainsKey(SpriteName))
                                {
                                    quantity = addedItems[SpriteName];
                                }

                                quantity += item.Quantity;
                                addedItems[SpriteName] = quantity;
                            }
                        }
                    }

                    if (addedItems.Count > 0)
                    {
                        var strBuilder = new StringBuilder();
                        foreach (var entry in addedItems)
                        {
                            // The n0 format uses the current culture's group separator and no
                            // decimals, so 1500 becomes "1,500" under a culture that groups with
                            // commas.
                            strBuilder.Append($"{entry.Value:n0} {entry.Key}");
                            strBuilder.Append("\n");
                        }

                        // Remove last \n
                        if (strBuilder.Length > 0)
                        {
                            // Drops the trailing newline added after the last entry, so the text
                            // ends on the last line.
                            strBuilder.Remove(strBuilder.Length-1, 1);
                        }

                        // If every item was skipped, addedItems is empty and description stays
                        // null.
                        description = strBuilder.ToString();
                    }
                }

                return description;
	        }
	    }

        /// <summary>
        /// Example: simulateIAP BonusRoll 0 gives a non-empty adjustment list, so the view is
        /// pushed, yet ItemsAddedText returns null because the quantity is not positive.
        /// </summary>
        [CommandHandler(Name = "simulateIAP", Description = "Simulate the action of making an in app purchase")]
        public void SimulateIAP([Autocomplete(typeof(PurchaseThanksViewModel), "SimulateIAPAutoComplete")] string commodityKey, int amount)
        {
            PurchaseCreditedEvent evt = new PurchaseCreditedEvent();
            evt.Adjustments = new InventoryAdjustmentDto();
            evt.Adjustments.Adjustments = new List<LineItemAdjustmentDto>();
            var adjustment = new LineItemAdjustmentDto();
            adjustment.CommodityKey = commodityKey;
            adjustment.Quantity = amount;
            evt.Adjustments.Adjustments.Add(adjustment);
            DomainEvents.Raise(evt);
        }

        /// <summary>
        /// Only suggestions for the commodityKey argument; any other string can still be typed.
        /// </summary>
        public static IEnumerable<string> SimulateIAPAutoComplete()
        {
            yield return "Scratchers";
            yield return "BonusRoll";
        }

        /// <summary>
        /// This view is inactive except while shown (see Start), and the simulateIAP command is
        /// declared on it.
        /// </summary>
        internal override bool HandlesDebugCommandsWhileInactive => true;
	}
}
