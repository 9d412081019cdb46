/*
 * Protocol Buffers contract tying a list of rewards to a rank threshold and a leaderboard rank
 * method.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class RankRewardModel
    {
        [ProtoMember(1)]
        public List<RewardModel> Rewards { get; set; }

        [ProtoMember(2)]
        public int RankThreshold { get; set; }

        [ProtoMember(3)]
        public LeaderboardRankMethod RankMethod { get; set; }
    }
}
