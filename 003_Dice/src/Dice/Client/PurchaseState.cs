/*
 * Serializable count of how many times each store listing has been purchased, keyed by listing
 * name, where a name never stored reads as zero.
 */
using System.Collections.Generic;

using ProtoBuf;

using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Networking;

namespace Dice.Client
{
    [ProtoContract]
    public class PurchaseState
    {
        public PurchaseState()
        {
            StoreListingsPurchasedCounts = new Dictionary<string, int>();
        }

        [ProtoMember(1)]
        public Dictionary<string, int> StoreListingsPurchasedCounts { get; set; }

        /// <summary>
        /// An unseen name starts at zero, so the first call stores 1.
        /// </summary>
        public void IncrementListingPurchased(string name)
        {
            int count = 0;
            StoreListingsPurchasedCounts.TryGetValue(name, out count);
            StoreListingsPurchasedCounts[name] = count + 1;
        }

        public int GetNumPurchased(string name)
        {
            int count = 0;
            StoreListingsPurchasedCounts.TryGetValue(name, out count);
            return count;
        }
    }
}
