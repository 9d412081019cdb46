/*
 * One reward of an achievement: a commodity key, an optional quantity and its item type.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class AchievementReward
    {
        [ProtoMember(1)] public string CommodityKey { get; set; }
        [ProtoMember(2)] public int? Quantity { get; set; }
        [ProtoMember(4)] public CommodityItemType ItemType { get; set; }
    }
}
