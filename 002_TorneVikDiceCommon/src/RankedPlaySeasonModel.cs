/*
 * Bundles one ranked-play season for transfer as protobuf fields 1 to 3: the season metadata, the
 * player's own season record and the community stats.
 */
using TorneVik.Common;
using ProtoBuf;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
	public class RankedPlaySeasonModel
	{
        [ProtoMember(1)]
        public RankedPlaySeasonMetadataModel Season { get; set; }

        [ProtoMember(2)]
        public RankedPlaySeasonPlayerModel Player { get; set; }

        [ProtoMember(3)]
        public RankedPlaySeasonCommunityStatsModel Community { get; set; }
    }
}
