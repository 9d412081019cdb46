/*
 * Protocol Buffers contract carrying integer purchase counts keyed by string.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class PurchaseCountsDto
    {
        [ProtoMember(1)]
        public Dictionary<string, int> UserStoreListingPurchaseCounts { get; set; }
    }
}
