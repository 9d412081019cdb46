/*
 * Carries the reply to a game fetch: the GameDto plus the messages, bonus-roll counts,
 * achievements, season progress, Sit-and-Go entry details, rewards, incentives and statistics
 * returned alongside it. The class is marked for use with the generic Response<> type. Its fields
 * are plain protobuf members with no logic of their own.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class GameGetResponse
    {
        [ProtoMember(1)]
        public GameDto Game { get; set; }

        [ProtoMember(2)]
        public IList<MessageDto> Messages { get; set; }

        [ProtoMember(3)]
        public int GlobalBonusRollCount { get; set; }

        [ProtoMember(4)]
        public int BonusRollCount { get; set; }

        [ProtoMember(5)]
        public int MessageCount { get; set; }

        /// <summary>
        /// Nullable, so an absent projected score stays distinguishable from a score of zero.
        /// </summary>
        [ProtoMember(6)]
        public int? ProjectedScore { get; set; }

        [ProtoMember(7)]
        public string Prompt { get; set; }

        [ProtoMember(8)]
        public IList<AchievementWithProgress> CompletedAchievements { get; set; }

        [ProtoMember(9)]
        public int? SeasonProgress { get; set; }

        [ProtoMember(10)]
        public string SitAndGoNextEntryCommodityKey { get; set; }

        [ProtoMember(11)]
        public int? SitAndGoNextEntryCommodityQuantity { get; set; }

        /// <summary>
        /// Each string key maps to its own list of reward models.
        /// </summary>
        [ProtoMember(12)]
        public Dictionary<string, List<RewardModel>> CommunityEventsPvPRewards { get; set; }

        [ProtoMember(13)]
        public IncentiveModel[] Incentives { get; set; }

        [ProtoMember(14)]
        public DicePvPStatisticsDocument PvpStatistics { get; set; }

        [ProtoMember(15)]
        public EndGameRewardContext EndGameRewardContext { get; set; }

        [ProtoMember(16)]
        public UserTurnInfoDto CompletedTurn { get; set; }
    }
}
