using ProtoBuf;

namespace TorneVik.Common.RecurringChallenges
{
    /// <summary>
    /// A prize box earned on reaching Score in a recurring challenge.
    /// </summary>
    [ProtoContract]
    public class RecurringChallengeMilestoneDto
    {
        [ProtoMember(1)]
        public int Score { get; set; }
        [ProtoMember(2)]
        public string PrizeBoxTypeId { get; set; }
        [ProtoMember(3)]
        public string PrizeBoxId { get; set; }
    }
}
