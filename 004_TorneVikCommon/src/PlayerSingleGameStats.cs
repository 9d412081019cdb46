/*
 * Holds one player's result for a single game as a protobuf contract: outcome flags, score and two
 * string-keyed stat maps. The private parameterless constructor chains to the public one with user
 * 0, so an instance built without arguments gets the same defaults: false flags, zero score and
 * empty maps.
 */
using System.Collections.Generic;
using ProtoBuf;


namespace TorneVik.Common
{
    [ProtoContract]
    public class PlayerSingleGameStats
    {
        public PlayerSingleGameStats(int userId)
        {
            User = userId;
            Winner = false;
            Looser = false;
            Resigned = false;
            Score = 0;
            GameCompleted = false;
            Tie = false;
            // Both maps start empty rather than null, so callers can add keys straight away.
            AccumulationStats = new Dictionary<string, List<int>>();
            CountStats = new Dictionary<string, int>();
        }
        private PlayerSingleGameStats() : this(0)
        {
        }
        /// <summary>
        /// Each ProtoMember number fixes its field's wire tag, so renumbering breaks reading
        /// previously serialized data.
        /// </summary>
        [ProtoMember(1)]
        public int User { get; set; }
        [ProtoMember(2)]
        public bool Winner { get; set; }
        [ProtoMember(3)]
        public bool Looser { get; set; }
        [ProtoMember(4)]
        public bool Resigned { get; set; }
        [ProtoMember(5)]
        public long Score { get; set; }
        [ProtoMember(6)]
        public bool GameCompleted { get; set; }
        [ProtoMember(7)]
        public bool Tie { get; set; }
        [ProtoMember(8)]
        public Dictionary<string, List<int>> AccumulationStats { get; set; }
        [ProtoMember(9)]
        public Dictionary<string, int> CountStats { get; set; }
    }
}
