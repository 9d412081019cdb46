/*
 * Restore request carrying a store receipt and an optional signature; only the receipt data is
 * marked Required.
 */
namespace TorneVik.Common {
    using System.ComponentModel.DataAnnotations;
    using ProtoBuf;

    [ProtoContract]
    public class RestoreRequest : Request {
        [ProtoMember(1), Required]
        public string StoreReceiptData { get; set; }
        [ProtoMember(2)]
        public string StoreReceiptSignature { get; set; }
    }
}
