using System;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof (System.Collections.Generic.Dictionary<string, UserInventoryLineItemDto>))]
    public class UserInventoryLineItemDto : ICloneable
    {
        /// <summary>
        /// Stored in transformed form and converted back on every read, so the raw field does not
        /// hold the plain count.
        /// </summary>
        private double _count;

        /// <summary>
        /// the current count of a resource item
        /// </summary>
        [ProtoMember(1)]
        public int Count { get { return ObfuscatorUtility.UnobfuscateValue(_count); } set { _count = ObfuscatorUtility.ObfuscateValue(value); } }

        /// <summary>
        /// the last modified date of the resource item
        /// </summary>
        [ProtoMember(2)]
        public DateTime Modified { get; set; }

        [ProtoMember(3)]
        public DateTime? RechargeDate { get; set; }

        /// <summary>
        /// A shallow copy; every field here is a value type or nullable, so the clone shares no
        /// mutable state.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
