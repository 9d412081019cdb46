/*
 * Keeps the player's inventory and dice commodity manifest loaded from the server, and refreshes
 * vanity items when a login or a Facebook connection changes what the player owns. Start waits for
 * services and authentication, loads once, then subscribes to login and Facebook award events.
 * Inventory refreshes go through NetworkService's queue, and their callbacks start
 * UpdateUserVanityItems. That coroutine refreshes awards and vanity items, then the frame and dice
 * view models in that order, before an optional callback. IsLoaded combines the flag set by Load
 * with both services actually holding data, and two console commands credit and log the inventory.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TorneVik.Common;
using TorneVik.Client;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;
using Opencoding.CommandHandlerSystem;

using StorefrontConstants;

namespace Dice.Client.Modules.Economy
{
    [RegisteredSingleton]
    public class InventoryManager : MonoBehaviour
    {
        /// <summary>
        /// Set by Load's inventory callback even when the request reported an error; IsLoaded also
        /// checks the data itself, so an error alone does not count as loaded.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Coroutine handle shared by UpdateUserInventory and HandleFacebookConnectIncentivizes, so
        /// both paths pass the same slot by ref to StartOrRestartCoroutine.
        /// </summary>
        private Coroutine _updateVanCor;

        private void Awake()
        {
            // Registering in Awake, which runs before any Start, lets other components fetch this
            // service from their own Start.
            CommonServiceFactory.Register<InventoryManager>(this);
        }

        private IEnumerator Start()
        {
            var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
            // Nothing below runs until AppConfig reports the services initialized and the
            // authentication manager reports the user ready to play.
            yield return new WaitWhile(() => { return !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay;});

            Load();
            // Both handlers fire on each login: this one reloads inventory and commodities, and
            // the next one chooses between the Facebook incentive path and a plain inventory
            // refresh.
            DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>(evt => Load());
            DomainEvents.RegisterDomainEventHandler<UserLoggedInEvent>((evt) =>
            {
                if (evt.FacebookConnectIncentives != null)
                {
                    HandleFacebookConnectIncentivizes(evt.FacebookConnectIncentives.Adjustments);
                }
                else if(!evt.IsNewUser)
                {
                    // A returning user without Facebook incentives gets an inventory refresh
                    // followed by a vanity refresh; a new user gets neither here, only the reload
                    // above.
                    UpdateUserInventory();
                }
            });
            // Awards that arrive outside a login take the same path as login incentives.
            DomainEvents.RegisterDomainEventHandler<UserReceivedFacebookConnectAwardsEvent>((evt) =>
            {
                HandleFacebookConnectIncentivizes(evt.Adjustments);
            });
        }


        /// <summary>
        /// Runs strictly in sequence: awards and vanity items are requested, the frame view model
        /// refresh is restarted and awaited frame by frame, then the dice view model the same way,
        /// and only then is finishedCallback invoked.
        /// </summary>
        private IEnumerator UpdateUserVanityItems(System.Action finishedCallback = null)
        {
            var awardsManager = CommonServiceFactory.GetService<AwardsManager>();
            awardsManager.UpdateAwards(true);

            var vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
            vanityItemManager.UpdateVanityItems();

            var vanityFrameCollVM = CommonServiceFactory.GetService<VanityFrameCollectionViewModel>();
            vanityFrameCollVM.StartOrRestartCoroutine( ref vanityFrameCollVM.RefreshCoroutine, vanityFrameCollVM.RefreshAllProperties());
            while(vanityFrameCollVM.IsRefreshing) {
                yield return null;
            }

            var vanityDiceCollVM = CommonServiceFactory.GetService<VanityCollectionViewModel>();
            vanityDiceCollVM.StartOrRestartCoroutine( ref vanityDiceCollVM.RefreshCoroutine, vanityDiceCollVM.RefreshAllProperties());
            while(vanityDiceCollVM.IsRefreshing) {
                yield return null;
            }

            // The callback is optional; UpdateUserInventory passes none.
            if (finishedCallback != null)
            {
                finishedCallback();
            }
        }

        /// <summary>
        /// The vanity refresh starts from the inventory callback, so it runs after the server
        /// inventory has been fetched; the response itself is not inspected.
        /// </summary>
        private void UpdateUserInventory()
        {
            var invService = CommonServiceFactory.GetService<InventoryService>();
            NetworkService.QueueNetworkRequest(invService.UpdateInventory((response) =>
            {
                this.StartOrRestartCoroutine(ref _updateVanCor, UpdateUserVanityItems());
            }));
        }

        /// <summary>
        /// Only acts when Facebook reports connected and the adjustment list is non-null and
        /// non-empty; then it refreshes inventory, then vanity items, and finally calls
        /// EquipFacebookVanityItemsIfAppropriate once both view models have refreshed.
        /// </summary>
        private void HandleFacebookConnectIncentivizes(List<LineItemAdjustmentDto> adjustments)
        {
            // If user is connected to Facebook, we need to update inventory and Vanity Items
            // so that Dice equip with Authorized check is reflected
            if (CommonServiceFactory.GetService<FacebookManager>().IsConnected && adjustments != null && adjustments.Count > 0)
            {
                var invService = CommonServiceFactory.GetService<InventoryService>();
                NetworkService.QueueNetworkRequest(invService.UpdateInventory((response) =>
                {
                    this.StartOrRestartCoroutine(ref _updateVanCor, UpdateUserVanityItems(EquipFacebookVanityItemsIfAppropriate));
                }));
            }
        }

        /// <summary>
        /// Dice and frame are checked separately, so a user with both classic items gets both
        /// Facebook items; any other equipped item is left as it is.
        /// </summary>
        private void EquipFacebookVanityItemsIfAppropriate()
        {
            // If user is equipped with Classic Dice or Frame, equip Facebook items
            var vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
            if (vanityItemManager.IsClassicDieEquipped)
            {
                vanityItemManager.EquipFacebookItem(VanityItemManager.VanityDiceDomain);
            }
            if (vanityItemManager.IsClassicFrameEquipped)
            {
                vanityItemManager.EquipFacebookItem(VanityItemManager.VanityFrameDomain);
            }
        }

        /// <summary>
        /// Public entry point that performs the same reload as a login.
        /// </summary>
        public void ForceUpdate()
        {
            Load();
        }
        
        /// <summary>
        /// Inventory goes through the network queue while commodities are requested directly, so
        /// the two can finish in either order; IsLoaded waits for both.
        /// </summary>
        private void Load()
        {
            var inventoryService = CommonServiceFactory.GetService<InventoryService>();
            NetworkService.QueueNetworkRequest(
                inventoryService.UpdateInventory((error) =>
                {
                    if (error != null)
                    {
                        Debug.LogError("Error updating inventory: " + error);
                    }
                    _isLoaded = true;
                })
            );

            var commodityService = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>();
            commodityService.UpdateCommodities((error) =>
            {
                if (error != null)
                {
                    Debug.LogError("Error updating commodities: " + error);
                }
            });
        }

        /// <summary>
        /// True only after Load's inventory callback has run and both the inventory and the
        /// commodity manifest are non-null.
        /// </summary>
        public bool IsLoaded
        {
            get
            {
                return _isLoaded && 
                    CommonServiceFactory.GetService<InventoryService>().Inventory != null &&
                        CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest != null;
            }
        }

        /// <summary>
        /// Console command taking a signed amount; when AdjustInventory returns null nothing is
        /// queued, and the log line prints either way.
        /// </summary>
        [CommandHandler(Name="credit", Description="Credit or debit your inventory immediately; use negative numbers to debit; don't debit past 0 or it won't work")]
        public void Credit([Autocomplete(typeof(InventoryManager), "AdjustInventoryAutoComplete")] string commodityKey, int amount)
        {
            var request = CommonServiceFactory.GetService<InventoryService>().AdjustInventory(commodityKey, amount);
            if (request != null)
            {
                NetworkService.QueueNetworkRequest(request);
            }
            Debug.Log("Inventory adjusted");
        }

        [CommandHandler(Name="inventory", Description="Log your inventory")]
        public void LogInventory()
        {
            foreach (var item in CommonServiceFactory.GetService<InventoryService>().Inventory.AllItems)
            {
                // Quantities print with group separators, e.g. Stars with 12345 prints "Stars:
                // 12,345" under an English culture.
                Debug.Log(string.Format("{0}: {1:n0}", item.CommodityKey, item.Quantity));
            }
        }

        /// <summary>
        /// Supplies the keys offered when completing the credit command; Credit's Autocomplete
        /// attribute names this method by string, so renaming it breaks that lookup.
        /// </summary>
        public static IEnumerable<string> AdjustInventoryAutoComplete()
        {
            yield return "BonusRoll";
            yield return "DiamondDice";
            yield return "Stars";
        }

        
    }
}
