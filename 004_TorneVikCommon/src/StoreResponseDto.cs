/*
 * Response payload pairing the store contents with purchase counts, marked with the generic
 * Response type.
 */
namespace TorneVik.Common {
    using JetBrains.Annotations;

    using ProtoBuf;

    [PublicAPI]
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class StoreResponseDto {
        [ProtoMember(1)]
        public StoreDto Store { get; set; }
        [ProtoMember(2)]
        public PurchaseCountsDto PurchaseCounts { get; set; }
    }
}
