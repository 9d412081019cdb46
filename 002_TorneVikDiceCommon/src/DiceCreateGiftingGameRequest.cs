/*
 * Create-game request for gifting games that adds an optional opponent and a commodity key to the
 * base request. It copies both onto the DiceGameCreateRequest that the base class builds, and adds
 * a commodity-key check to the base validation.
 */
namespace TorneVik.Dice.Common
{
    using System;
    using ProtoBuf;
    using TorneVik.Common;

    [ProtoContract]
    public class DiceCreateGiftingGameRequest : DiceCreateGameRequestBase
    {
        public DiceCreateGiftingGameRequest() : base() { }

        [ProtoMember(101)]
        public Int32? OpponentUserId { get; set; }

        [ProtoMember(102)]
        public String CommodityKey { get; set; }

        public override DiceGameCreateRequest ToDiceGameCreateRequest(Int32 userId)
        {
            var baseObj = base.ToDiceGameCreateRequest(userId);

            baseObj.OpponentUserId = this.OpponentUserId;
            baseObj.GiftCommodityKey = this.CommodityKey;

            return baseObj;
        }

        public override ValidationResult IsValid()
        {
            var isValid = base.IsValid();

            // Null and empty keys both fail, but a key made only of whitespace passes this check.
            if (String.IsNullOrEmpty(this.CommodityKey))
            {
                isValid.AddError("CommodityKey is required");
            }

            return isValid;
        }
    }
}
