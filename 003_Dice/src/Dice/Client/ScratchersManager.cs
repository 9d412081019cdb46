/*
 * Keeps a shuffled list of owned scratchers, one entry per unit, with the front entry as the
 * current one, plus a reward table from a server manifest. A refresh runs at start and on every
 * InventoryItemUpdatedEvent, and refreshes never overlap. Each refresh waits for the inventory to
 * load, fetches the manifest, rebuilds and shuffles the list, and raises property changes. After
 * the first run it also toasts any increase. RedeemScratcher consumes the front entry through a
 * server redemption when it has a reward, or through a plain inventory decrement when it has none.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RentaFen;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Economy;
using Dice.Client.Modules.Networking;

namespace Dice.Client {
	[RegisteredSingleton]
	public class ScratchersManager : PropertyNotifyingMonoBehaviour {

		/// <summary>
		/// Example: an inventory item with quantity 3 adds the same commodity three times.
		/// </summary>
		private List<DiceCommodityDto> _scratchers = new List<DiceCommodityDto>();
		/// <summary>
		/// A null value marks a known scratcher with no reward. The table is replaced only when the
		/// manifest request succeeds; otherwise the previous table stays.
		/// </summary>
		private Dictionary<string, InventoryAdjustmentDto> _scratcherRewards = new Dictionary<string, InventoryAdjustmentDto>();
		bool _isRefreshing = false;
		bool _isFirstRefresh = true;

		private void Awake() {
			CommonServiceFactory.Register(this);
		}

		private void Start() {
			DomainEvents.RegisterDomainEventHandler<InventoryItemUpdatedEvent>(evt => UpdateScratchers());
			UpdateScratchers();
		}

		public bool IsRefreshing {
			get { return _isRefreshing; }
		}

		/// <summary>
		/// Calls made while a refresh is running are dropped rather than queued.
		/// </summary>
		public void UpdateScratchers() {
			if(!_isRefreshing) {
				_isRefreshing = true;
				StartCoroutine(Refresh());
			}
		}

		public bool IsScratcher(string commodityKey) {
			return _scratcherRewards.ContainsKey(commodityKey);
		}

		private IEnumerator Refresh() {
			var inventoryManager = CommonServiceFactory.GetService<InventoryManager>();
			yield return new WaitWhile(() => !inventoryManager.IsLoaded);

			var hasManifest = false;
			NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetScratchersManifest(response => {
				if(response != null && response.IsSuccess && response.Data != null) {
					_scratcherRewards = response.Data.ScratcherInventoryAdjustments;
					// After a successful fetch, EmptyScratcher is always present with no reward.
					// IsScratcher therefore accepts it, and redemption takes the plain decrement
					// path.
					if(!_scratcherRewards.ContainsKey("EmptyScratcher")) {
						_scratcherRewards.Add("EmptyScratcher", null);
					}
				}
				// Set on failure too, so the wait below always ends once the callback runs.
				hasManifest = true;
			}));
			yield return new WaitWhile(() => !hasManifest);

			// The old count is captured before clearing so the toast can show the gain. Example: 2
			// owned before and 5 after toasts 3; a drop shows nothing.
			var previousScratcherValue = NumScratchersOwned;
			_scratchers.Clear();
			var manifest = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>();
			var inventory = CommonServiceFactory.GetService<InventoryService>().Inventory;
			if(inventory != null) {
				foreach (var item in inventory.AllItems.NullSafeEnumerable()) {
					var commodity = manifest.CommodityManifest.GetCommodity(item.CommodityKey);
					if(commodity != null && commodity.CategoryKey == "Scratchers" && item.Quantity > 0) {
						for(int i = 0; i < item.Quantity; i++) {
							_scratchers.Add(commodity);
						}
					}
				}
			}
			// The list is reshuffled on every refresh, so CurrentScratcher can change even when
			// the count does not.
			_scratchers = ShuffleScratchers(_scratchers);
			if(!_isFirstRefresh && _scratchers.Count > previousScratcherValue) {
				CommonServiceFactory.GetService<ToasterManager>().Enqueue(new ScratcherToast(_scratchers.Count - previousScratcherValue));
			}
			RaisePropertyChanged("NumScratchersOwned");
			RaisePropertyChanged("CurrentScratcher");
			_isFirstRefresh = false;
			_isRefreshing = false;
		}

		public int NumScratchersOwned {
			get { return _scratchers.Count; }
		}

		public DiceCommodityDto CurrentScratcher {
			get { return _scratchers.Count > 0 ? _scratchers[0] : null; }
		}

		public InventoryAdjustmentDto CurrentScratcherRewards {
			get {
				InventoryAdjustmentDto rewards = null;
				var scratcher = CurrentScratcher;
				if(scratcher != null) {
					_scratcherRewards.TryGetValue(scratcher.Key, out rewards);
				}
				return rewards;
			}
		}

		public void RedeemScratcher() {
			var scratcher = CurrentScratcher;
			if (scratcher != null) {
				var adjustment = CurrentScratcherRewards;
				if(adjustment != null) {//say no to inventory adjustment for empty scratcher
					// The front entry is removed only after the redeem succeeds and the follow-up
					// inventory update calls back, whatever error that callback reports.
					NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().RedeemScratcher(scratcher.Key, response => {
						if(response != null && response.IsSuccess) {
							NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<InventoryService>().UpdateInventory(error => {
								_scratchers.RemoveAt(0);
								RaisePropertyChanged("NumScratchersOwned");
							}, NetworkRequestPriority.Normal));
						}
					}));
				}
				else if(_scratcherRewards.ContainsKey(scratcher.Key)) {
					// Here the entry is removed at once without waiting, even when no request was
					// built.
					var request = CommonServiceFactory.GetService<InventoryService>().AdjustInventory(scratcher.Key, -1, null, null, NetworkRequestPriority.Normal, false);
					if(request != null) {
						NetworkService.QueueNetworkRequest(request);
					}
					_scratchers.RemoveAt(0);
					RaisePropertyChanged("NumScratchersOwned");
				}
				else {
					Debug.LogWarning("Scratcher rewards are not loaded for " + scratcher.Key + "; refreshing before redeeming");
					// For a key missing from the reward table nothing is consumed; the refresh
					// reloads the manifest.
					UpdateScratchers();
				}
			}
			else {
				Debug.LogWarning("Attempted to redeem a scratcher when we either have none or have no Store Listing");
				// Raised so bound views re-read the count even though it did not change.
				RaisePropertyChanged("NumScratchersOwned");
			}
		}

		public void PresentScratcher() {
			CommonServiceFactory.GetService<SceneLoader>().LoadSceneForViewModel<ScratcherViewModel>(scratcherViewModel => {
				scratcherViewModel.ResetScratcher();
				CommonServiceFactory.GetService<RootViewStack>().Push(scratcherViewModel, true);
			});
		}

        /// <summary>
        /// Fisher–Yates shuffle in place. The integer Random.Range excludes its max, so k spans
        /// 0..n. Example with 3 items: n=2 swaps with one of 0–2, then n=1 with one of 0–1. Returns
        /// the same list, or null for null.
        /// </summary>
        private static List<DiceCommodityDto> ShuffleScratchers(List<DiceCommodityDto> list)
        {
            if(list == null) return null;

            var n =  list.Count;
            while (n > 1) {
                n--;
                var k = Random.Range(0, n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
            return list;
        }
	}
}
