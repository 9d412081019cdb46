/*
 * Protocol Buffers contract for an owned inventory, held as line items keyed by string.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof (Response<>))]
    public class InventoryResponse
    {
#pragma warning disable 609
        /// <summary>
        /// A newly built response starts with an empty dictionary rather than null, so items can be
        /// added at once.
        /// </summary>
        public InventoryResponse()
        {
            OwnedItems = new Dictionary<string, UserInventoryLineItemDto>();
        }
#pragma warning restore 609

        [ProtoMember(1)]
        public Dictionary<string, UserInventoryLineItemDto> OwnedItems { get; set; }
    }
}
