using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorneVik.Common;

namespace TorneVik.Client.Services
{
    public class InventoryItem
    {
        public string CommodityKey { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>The user's items by commodity key, as the server last reported them plus local adjustments.</summary>
    public class Inventory
    {
        public Inventory(InventoryResponse response)
        {
            InventoryItems = new Dictionary<string, InventoryItem>();
            if (response != null && response.OwnedItems != null)
            {
                foreach (var pair in response.OwnedItems)
                    InventoryItems[pair.Key] = new InventoryItem { CommodityKey = pair.Key, Quantity = pair.Value != null ? pair.Value.Count : 0 };
            }
        }

        public Dictionary<string, InventoryItem> InventoryItems { get; private set; }

        public IEnumerable<InventoryItem> AllItems
        {
            get { return InventoryItems.Values; }
        }

        /// <summary>The item, or null when the user has never had it.</summary>
        public InventoryItem Get(string commodityKey)
        {
            InventoryItem item;
            return commodityKey != null && InventoryItems.TryGetValue(commodityKey, out item) ? item : null;
        }

        public int GetQuantity(string commodityKey)
        {
            var item = Get(commodityKey);
            return item != null ? item.Quantity : 0;
        }

        public override string ToString()
        {
            var text = new StringBuilder("[Inventory");
            foreach (var item in AllItems.OrderBy(i => i.CommodityKey))
                text.Append(' ').Append(item.CommodityKey).Append('=').Append(item.Quantity);
            return text.Append(']').ToString();
        }
    }

    /// <summary>
    /// Keeps the user's inventory: loads it (GET me/inventory), credits and debits it on the
    /// server (POST me/inventory) and raises InventoryUpdatedEvent and, per changed item,
    /// InventoryItemUpdatedEvent.
    /// </summary>
    public class InventoryService
    {
        DateTime _updatedAt = DateTime.MinValue;

        public Inventory Inventory { get; private set; }

        public NetworkRequest UpdateInventory(Action<Error> callback, NetworkRequestPriority priority = NetworkRequestPriority.Normal)
        {
            var requestTime = DateTime.UtcNow;
            return NetworkRequestFactory.Build<InventoryResponse>("me/inventory", HttpMethod.GET, null, response =>
            {
                if (response.Error == null)
                    UpdateInventory(new Inventory(response.Data), requestTime);
                if (callback != null)
                    callback(response.Error);
            }, priority);
        }

        /// <summary>Takes an inventory the server sent with another reply, unless a newer one was already taken.</summary>
        public void UpdateInventory(Inventory inventory, DateTime requestTime)
        {
            if (inventory == null || requestTime < _updatedAt)
                return;
            _updatedAt = requestTime;
            var previous = Inventory;
            Inventory = inventory;
            // The first inventory is no change; later ones report each item whose quantity moved
            // (an item gone from the new inventory reports quantity 0).
            if (previous != null)
            {
                foreach (var key in previous.InventoryItems.Keys.Union(inventory.InventoryItems.Keys).ToList())
                {
                    int before = previous.GetQuantity(key);
                    var item = inventory.Get(key) ?? new InventoryItem { CommodityKey = key };
                    if (before != item.Quantity)
                        DomainEvents.Raise(new InventoryItemUpdatedEvent { InventoryItem = item, PreviousQuantity = before });
                }
            }
            DomainEvents.Raise(new InventoryUpdatedEvent { Inventory = inventory });
        }

        public NetworkRequest AdjustInventory(string commodityKey, int quantity)
        {
            return AdjustInventory(commodityKey, quantity, null, null, null, null, NetworkRequestPriority.Normal, true);
        }

        public NetworkRequest AdjustInventory(string commodityKey, int quantity, LedgerEntryType? ledgerEntryType, ReferenceType referenceType,
            NetworkRequestPriority priority, bool adjustLocally)
        {
            return AdjustInventory(commodityKey, quantity, ledgerEntryType, referenceType, null, null, priority, adjustLocally);
        }

        /// <summary>
        /// Credits (or, negative, debits) an item on the server; the reply's inventory replaces
        /// the local one. With adjustLocally the local quantity changes at once. Null when there
        /// is nothing to send (no item key or no change).
        /// </summary>
        public NetworkRequest AdjustInventory(string commodityKey, int quantity, LedgerEntryType? ledgerEntryType, ReferenceType referenceType,
            Action<Error> callback, string referenceId = null, NetworkRequestPriority priority = NetworkRequestPriority.Normal, bool adjustLocally = true)
        {
            if (string.IsNullOrEmpty(commodityKey) || quantity == 0)
                return null;
            var request = new CommodityCreditRequest
            {
                CommodityKey = commodityKey,
                Quantity = quantity,
                Memo = "Credit",
                ReferenceId = referenceId
            };
            if (ledgerEntryType.HasValue)
                request.LedgerEntryType = ledgerEntryType.Value;
            if (referenceType != null)
                request.ReferenceType = referenceType;
            var user = UserService.Instance != null ? UserService.Instance.User : null;
            if (user != null)
                request.UserId = user.Id;
            bool adjusted = adjustLocally && AdjustInventoryLocally(commodityKey, quantity) == null;
            var requestTime = DateTime.UtcNow;
            return NetworkRequestFactory.Build<InventoryResponse>("me/inventory", HttpMethod.POST, request, response =>
            {
                if (response.Error == null)
                    UpdateInventory(new Inventory(response.Data), requestTime);
                else if (adjusted)
                    AdjustInventoryLocally(commodityKey, -quantity);
                if (callback != null)
                    callback(response.Error);
            }, priority);
        }

        /// <summary>
        /// Changes a quantity here only, e.g. for a reward the server has already credited. A debit
        /// larger than the quantity held changes nothing and returns InsufficientFunds; otherwise null.
        /// </summary>
        public Error AdjustInventoryLocally(string commodityKey, int delta)
        {
            if (delta < 0 && (Inventory != null ? Inventory.GetQuantity(commodityKey) : 0) + delta < 0)
                return Errors.Economy.InsufficientFunds;
            if (Inventory == null)
                Inventory = new Inventory(null);
            var item = Inventory.Get(commodityKey);
            if (item == null)
            {
                item = new InventoryItem { CommodityKey = commodityKey };
                Inventory.InventoryItems[commodityKey] = item;
            }
            int before = item.Quantity;
            item.Quantity = before + delta;
            DomainEvents.Raise(new InventoryItemUpdatedEvent { InventoryItem = item, PreviousQuantity = before });
            DomainEvents.Raise(new InventoryUpdatedEvent { Inventory = Inventory });
            return null;
        }
    }
}
