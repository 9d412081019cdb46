/*
 * Protobuf record of one player's season: rank position, losses, ties, average score and free-ante
 * availability with its countdown.
 */
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
	public class RankedPlaySeasonPlayerModel
	{
        [ProtoMember(1)]
        public RankedPlayRankModel Rank { get; set; }

        [ProtoMember(2)]
        public int Losses { get; set; }

        [ProtoMember(3)]
        public int Ties { get; set; }

        [ProtoMember(4)]
        public int AverageScore { get; set; }

        [ProtoMember(5)]
        public bool HasFreeAnte { get; set; }

        /// <summary>
        /// Countdown in whole seconds, held as an int.
        /// </summary>
        [ProtoMember(6)]
        public int RemainingSecondsBeforeNextFreeAnte { get; set; }

        [ProtoMember(7)]
        public int NumGamesForTotalPoints { get; set; }
    }
}
