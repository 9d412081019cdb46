using ProtoBuf;
using TorneVik.Common;
using TorneVik.Common.Presence;

namespace TorneVik.Dice.Common
{
    /// <summary>
    /// The summary of a game's player that game lists carry.
    /// </summary>
    [ProtoContract]
    public class PlayerInfoDto
    {
        public PlayerInfoDto() { }

        public PlayerInfoDto(PlayerDto player)
        {
            UserId = player.UserId;
            Name = player.Name;
            DisplayName = player.DisplayName;
            PictureUrlSmall = player.PictureUrlSmall;
            PictureUrlMedium = player.PictureUrlMedium;
            PictureUrlLarge = player.PictureUrlLarge;
            Score = player.Score;
            TurnCount = player.State != null ? player.State.TurnCount : 0;
            Level = player.Level;
            EquippedVanityItems = player.EquippedVanityItems;
            RankedPlayRank = player.RankedPlayRank;
            Presence = player.Presence;
        }

        [ProtoMember(1)] public int UserId { get; set; }
        [ProtoMember(2)] public string Name { get; set; }
        [ProtoMember(3)] public string DisplayName { get; set; }
        [ProtoMember(4)] public string PictureUrlSmall { get; set; }
        [ProtoMember(5)] public string PictureUrlMedium { get; set; }
        [ProtoMember(6)] public string PictureUrlLarge { get; set; }
        [ProtoMember(7)] public long Score { get; set; }
        [ProtoMember(8)] public int TurnCount { get; set; }
        [ProtoMember(9)] public int Level { get; set; }
        [ProtoMember(10)] public EquippedVanityItems EquippedVanityItems { get; set; }
        [ProtoMember(11)] public RankedPlayRankModel RankedPlayRank { get; set; }
        [ProtoMember(12)] public PresenceDto Presence { get; set; }
    }
}
