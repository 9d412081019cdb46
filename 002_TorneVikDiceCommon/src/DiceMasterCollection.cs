/*
 * Protobuf contracts for collectibles and their collections. A DmcCollectionDto holds
 * DmcThemedSetDto entries, which in turn hold DmcCollectibleDto items. Collections and sets both
 * carry optional date windows and completion rewards.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class DmcCollectibleDto
    {
        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public string Quote { get; set; }

        [ProtoMember(3)]
        public int Rarity { get; set; }

        [ProtoMember(4)]
        public bool IsFoil { get; set; }

        [ProtoMember(5)]
        public string  CommodityKey { get; set; }

        [ProtoMember(6)]
        public int QuantityOwned { get; set;}
    }

    [ProtoContract]
    public class DmcCollectionDto
    {
        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public DateTime? StartDate { get; set; }

        [ProtoMember(3)]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Rewards for the whole collection, separate from the CompletionRewards that each themed
        /// set carries.
        /// </summary>
        [ProtoMember(4)]
        public InventoryAdjustmentDto CompletionRewards { get; set; }

        [ProtoMember(5)]
        public List<DmcThemedSetDto> ThemedSets { get; set; }
    }
}
