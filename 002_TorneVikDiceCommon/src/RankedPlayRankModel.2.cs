using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    /// <summary>
    /// Position is tier, then level within that tier, then points.
    /// </summary>
    [ProtoContract]
    public class RankedPlayRankModel
    {
        [ProtoMember(1)]
        public int TierNumber { get; set; }

        [ProtoMember(2)]
        public int LevelNumber { get; set; }

        [ProtoMember(3)]
        public int Points { get; set; }
    }
}
