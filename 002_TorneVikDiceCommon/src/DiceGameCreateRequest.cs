using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    /// <summary>
    /// The server-side form of every game-creation request, filled by
    /// DiceCreateGameRequestBase.ToDiceGameCreateRequest and its overrides.
    /// </summary>
    [ProtoContract]
    public class DiceGameCreateRequest : Request
    {
        [ProtoMember(1)]
        public int UserId { get; set; }

        [ProtoMember(2)]
        public int? StartContext { get; set; }

        [ProtoMember(3)]
        public bool DoNotLoadMessages { get; set; }

        [ProtoMember(4)]
        public int? OpponentUserId { get; set; }

        [ProtoMember(5)]
        public string OpponentName { get; set; }

        [ProtoMember(6)]
        public PhantomUserType PhantomUserType { get; set; }

        [ProtoMember(7)]
        public string PhantomUserId { get; set; }

        [ProtoMember(8)]
        public bool AllowDuplicate { get; set; }

        [ProtoMember(9)]
        public string RankedContext { get; set; }

        [ProtoMember(10)]
        public string ExpectedEntryCommodityKey { get; set; }

        [ProtoMember(11)]
        public int? ExpectedEntryCost { get; set; }

        [ProtoMember(12)]
        public string GiftCommodityKey { get; set; }
    }
}
