/*
 * Protobuf summary of a commodity by id, name, key and mapped value.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class BasicCommodityInfo
    {
        /// <summary>
        /// This parameterless constructor lets the serializer create an instance before it sets the
        /// fields.
        /// </summary>
        public BasicCommodityInfo() { }

        /// <summary>
        /// Sets only the id and the name; CommodityKey stays null and CommodityMappedValue stays 0.
        /// </summary>
        public BasicCommodityInfo(int commodityId, string name)
        {
            CommodityId = commodityId;
            CommodityName = name;
        }

        [ProtoMember(101)] public int CommodityId { get; set; }
        [ProtoMember(102)] public string CommodityName { get; set; }
        [ProtoMember(103)] public string CommodityKey { get; set; }
        [ProtoMember(104)] public int CommodityMappedValue { get; set; }
    }
}
