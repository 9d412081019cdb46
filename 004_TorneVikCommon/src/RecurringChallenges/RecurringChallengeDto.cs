using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common.RecurringChallenges
{
    /// <summary>
    /// The current period of a recurring challenge and this user's score in it.
    /// </summary>
    [ProtoContract]
    public class RecurringChallengeDto
    {
        [ProtoMember(1)]
        public int Id { get; set; }
        [ProtoMember(2)]
        public int Goal { get; set; }
        [ProtoMember(3)]
        public int CurrentScore { get; set; }
        [ProtoMember(4)]
        public DateTime PeriodEndDate { get; set; }
        /// <summary>
        /// From this time on the client warns that the period is ending; null gives no warning.
        /// </summary>
        [ProtoMember(5)]
        public DateTime? WarningDate { get; set; }
        [ProtoMember(6)]
        public CommodityCredit FeaturedItem { get; set; }
        [ProtoMember(7)]
        public List<RecurringChallengeMilestoneDto> Milestones { get; set; }
    }
}
