/*
 * Request naming a game by id, plus four nullable score bounds: two for the player and two for the
 * opponent. Any bound left unset reads back as null.
 */
using System;
using ProtoBuf;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class AutoplayRequest : Request
    {
        [ProtoMember(1)]
        public String GameId { get; set; }

        [ProtoMember(2)]
        public int? MinScore { get; set; }

        [ProtoMember(3)]
        public int? MaxScore { get; set; }

        [ProtoMember(4)]
        public int? OpponentMinScore { get; set; }

        [ProtoMember(5)]
        public int? OpponentMaxScore { get; set; }
    } 
}
