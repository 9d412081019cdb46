/*
 * Protobuf record that pairs a commodity key and a category key with an Int32 quantity; field tags
 * 1 to 3 fix the wire layout.
 */
using ProtoBuf;
using System;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    public class CommodityAndQuantityModel {
        [ProtoMember(1)]
        public String CommodityKey {
            get;
            set;
        }

        [ProtoMember(2)]
        public String CategoryKey {
            get;
            set;
        }

        [ProtoMember(3)]
        public Int32 Quantity {
            get;
            set;
        }
    }
}
