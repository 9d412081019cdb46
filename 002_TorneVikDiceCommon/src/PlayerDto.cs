using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;
using TorneVik.Common.Presence;

namespace TorneVik.Dice.Common
{
    /// <summary>
    /// One player of a game as the game sees them: identity, this game's state and score, and the
    /// dice rolled this turn. Rolls travels through RollsContainer, since a jagged array is not a
    /// protobuf field.
    /// </summary>
    [ProtoContract]
    public class PlayerDto
    {
        [ProtoMember(1)]
        public int UserId { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public string DisplayName { get; set; }

        [ProtoMember(4)]
        public string PictureUrlSmall { get; set; }

        [ProtoMember(5)]
        public string PictureUrlMedium { get; set; }

        [ProtoMember(6)]
        public string PictureUrlLarge { get; set; }

        [ProtoMember(7)]
        public ClientGameState State { get; set; }

        [ProtoMember(8)]
        public ulong? StateVersion { get; set; }

        [ProtoMember(9)]
        public int Score { get; set; }

        [ProtoMember(10)]
        public int[] RolledDice { get; set; }

        [ProtoMember(11)]
        public Dictionary<int, List<Roll>> RollsContainer
        {
            get
            {
                if (Rolls == null)
                {
                    return null;
                }
                var dictionary = new Dictionary<int, List<Roll>>();
                for (var i = 0; i < Rolls.Length; i++)
                {
                    dictionary[i] = new List<Roll>(Rolls[i]);
                }
                return dictionary;
            }
            set
            {
                if (value == null)
                {
                    Rolls = null;
                    return;
                }
                Rolls = new Roll[value.Count][];
                foreach (var pair in value)
                {
                    Rolls[pair.Key] = pair.Value.ToArray();
                }
            }
        }

        public Roll[][] Rolls { get; set; }

        [ProtoMember(12)]
        public LastRollDto LastRoll { get; set; }

        [ProtoMember(13)]
        public DoOverStatusModel DoOverStatus { get; set; }

        [ProtoMember(14)]
        public EquippedVanityItems EquippedVanityItems { get; set; }

        [ProtoMember(15)]
        public int GameBonusRollCount { get; set; }

        [ProtoMember(16)]
        public int Level { get; set; }

        [ProtoMember(17)]
        public long HighScore { get; set; }

        [ProtoMember(18)]
        public RankedPlayRankModel RankedPlayRank { get; set; }

        [ProtoMember(19)]
        public PresenceDto Presence { get; set; }

        [ProtoMember(20)]
        public PlayerType PlayerType { get; set; }
    }
}
