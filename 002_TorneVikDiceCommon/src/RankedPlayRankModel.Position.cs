/*
 * Adds a player's rank position (tier number, level number and points) as protobuf fields 3 to 5
 * of the partial rank model.
 */
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    public partial class RankedPlayRankModel
    {
        [ProtoMember(3)]
        public int TierNumber { get; set; }

        [ProtoMember(4)]
        public int LevelNumber { get; set; }

        [ProtoMember(5)]
        public int Points { get; set; }
    }
}
