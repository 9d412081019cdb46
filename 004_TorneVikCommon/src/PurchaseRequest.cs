/*
 * Protocol Buffers request naming a store listing and carrying its store receipt, with an optional
 * signature, debug flag and transaction id.
 */
using System.ComponentModel.DataAnnotations;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class PurchaseRequest : Request
    {
        /// <summary>
        /// Required is a DataAnnotations rule, checked only where a validator runs and not during
        /// serialization.
        /// </summary>
        [Required]
        [ProtoMember(1)]
        public string StoreListingName { get; set; }

        [Required]
        [ProtoMember(2)]
        public string StoreReceiptData { get; set; }

        [ProtoMember(3)]
        public string StoreReceiptSignature { get; set; }

        [ProtoMember(4)]
        public bool IsDebug { get; set; }

        [ProtoMember(5)]
        public string TransactionId { get; set; }
    }
}
