using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// Rewards for finishing at or above RankThreshold.
    /// </summary>
    [ProtoContract]
    public class SitAndGoRankReward
    {
        [ProtoMember(1)] public int RankThreshold { get; set; }
        [ProtoMember(2)] public List<SitAndGoReward> Rewards { get; set; }
    }
}
