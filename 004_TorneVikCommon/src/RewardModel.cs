/*
 * Protocol Buffers contract for one reward: a commodity key, a category key, a quantity and an
 * item type.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class RewardModel
    {
        [ProtoMember(1)]
        public string CommodityKey { get; set; }

        [ProtoMember(2)]
        public string CategoryKey { get; set; }

        [ProtoMember(3)]
        public int Quantity { get; set; }

        [ProtoMember(5)]
        public CommodityItemType ItemType { get; set; }
    }
}
