/*
 * Describes one player in a game: identity, names, score values, equipped vanity items, client
 * state, last roll, do-over status and an emoji image path.
 */
namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public class GamePlayerModel
    {
        [ProtoBuf.ProtoMember(1)]
        public int UserId { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public string Name { get; set; }

        [ProtoBuf.ProtoMember(3)]
        public string DisplayName { get; set; }

        [ProtoBuf.ProtoMember(4)]
        public int ProjectedScore { get; set; }

        /// <summary>
        /// A model built from a null source shares one static empty dictionary.
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        public EquippedVanityItemsModel EquippedVanityItems { get; set; }

        [ProtoBuf.ProtoMember(6)]
        public int Score { get; set; }

        [ProtoBuf.ProtoMember(7)]
        public ClientGameStateModel State { get; set; }

        /// <summary>
        /// This is a per-player last roll, separate from GameModel.LastRoll.
        /// </summary>
        [ProtoBuf.ProtoMember(8)]
        public TurnModel LastRoll { get; set; }

        [ProtoBuf.ProtoMember(9)]
        public int StateVersion { get; set; }

        [ProtoBuf.ProtoMember(10)]
        public DoOverStatusModel DoOverStatus { get; set; }

        [ProtoBuf.ProtoMember(11)]
        public string EmojiImagePath { get; set; }
    }
}
