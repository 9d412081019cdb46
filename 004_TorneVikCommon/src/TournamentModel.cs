/*
 * Bundles a tournament's metadata with its leaderboard ids, rank standings and the player's data
 * into one protobuf message.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class TournamentModel
    {
        [ProtoMember(1)]
        public TournamentMetadataModel TournamentMetadata { get; set; }

        [ProtoMember(2)]
        public string LeaderboardId { get; set; }

        /// <summary>
        /// Tag 5 is declared before tags 3 and 4, but protobuf matches fields by tag and not by
        /// declaration order, so the number must stay.
        /// </summary>
        [ProtoMember(5)]
        public string BuddiesLeaderboardId { get; set; }

        [ProtoMember(3)]
        public List<TournamentRankStanding> Standings { get; set; }

        [ProtoMember(4)]
        public ActiveTournamentV4PlayerModel PlayerData { get; set; }
    }
}
