/*
 * Protobuf description of a gift reward: a commodity key with its quantity, plus a prize box.
 */
namespace TorneVik.Dice.Common.GiftingGame
{
    using ProtoBuf;
    using System;

    using TorneVik.Common.PrizeBoxes;

    [ProtoContract]
    public class GiftRewardDto
    {
        public GiftRewardDto() { }

        [ProtoMember(1)]
        public String CommodityKey { get; set; }

        [ProtoMember(2)]
        public Int32 Quantity { get; set; }

        [ProtoMember(3)]
        public PrizeBoxDto PrizeBox { get; set; }
    }
}
