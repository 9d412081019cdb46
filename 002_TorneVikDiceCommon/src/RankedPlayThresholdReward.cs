/*
 * Pairs a rank threshold with an array of commodity-and-quantity rewards, as protobuf fields 1 and
 * 2.
 */
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
	public class RankedPlayThresholdReward
	{
        [ProtoMember(1)]
        public RankThresholdModel Threshold { get; set; }

        [ProtoMember(2)]
        public CommodityAndQuantityModel[] Rewards { get; set; }
    }
}
