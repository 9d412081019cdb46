/*
 * One reward of a sit-and-go rank: a quantity of a commodity, named by its key and category key.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class SitAndGoReward
    {
        [ProtoMember(1)] public string CommodityKey { get; set; }
        [ProtoMember(2)] public string CommodityCategoryKey { get; set; }
        [ProtoMember(3)] public int Quantity { get; set; }
    }
}
