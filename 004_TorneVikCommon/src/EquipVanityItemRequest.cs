/*
 * Request to equip a vanity item, sent by protobuf-net with VanityItem as field 1 and CommodityKey
 * as field 2.
 */
using System.Diagnostics;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class EquipVanityItemRequest : Request
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _itemKey;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _itemType;

        [ProtoMember(1)]
        public string VanityItem
        {
            // VanityItem is backed by _itemKey and CommodityKey by _itemType; only the member
            // numbers matter on the wire.
            get { return _itemKey; }
            set { _itemKey = value; }
        }

        [ProtoMember(2)]
        public string CommodityKey
        {
            get { return _itemType; }
            set { _itemType = value; }
        }
    }
}
