using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    /// <summary>
    /// A player's turn sent to the server. Rolls travels through RollsContainer, since a list of
    /// lists is not a protobuf field.
    /// </summary>
    [ProtoContract]
    public class TurnCreateRequest : Request
    {
        [ProtoMember(1)]
        public string GameId { get; set; }

        [ProtoMember(2)]
        public Dictionary<int, List<Roll>> RollsContainer
        {
            get { return Rolls.ToListDictionary(); }
            set { Rolls = value.ToNestedList(); }
        }

        public List<List<Roll>> Rolls { get; set; }

        [ProtoMember(3)]
        public ClientGameState State { get; set; }

        /// <summary>
        /// The version of the game the turn was played on, as an invariant decimal string.
        /// </summary>
        [ProtoMember(4)]
        public string StateVersion { get; set; }

        [ProtoMember(5)]
        public bool Accepted { get; set; }

        [ProtoMember(6)]
        public bool Declined { get; set; }

        [ProtoMember(7)]
        public bool Resigned { get; set; }

        [ProtoMember(8)]
        public bool UsedBonusRoll { get; set; }

        [ProtoMember(9)]
        public bool DisableRollValidation { get; set; }
    }
}
