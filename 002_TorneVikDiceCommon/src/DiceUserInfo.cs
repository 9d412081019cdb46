using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    /// <summary>
    /// UserInfo with the dice game's own player data.
    /// </summary>
    [ProtoContract]
    public class DiceUserInfo : UserInfo
    {
        [ProtoMember(101)]
        public RankedPlayRankModel RankedPlayRank { get; set; }
    }
}
