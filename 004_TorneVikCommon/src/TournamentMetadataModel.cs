/*
 * Defines the protobuf-serialized description of a tournament: its id, display text, timing, type,
 * entry cost, status and icon. Each ProtoMember number is the property's wire tag, so renumbering
 * one breaks data already encoded.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class TournamentMetadataModel
    {
        [ProtoMember(1)]
        public string Id { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public string Description { get; set; }

        [ProtoMember(4)]
        public DateTime Start { get; set; }

        /// <summary>
        /// End and LastEntry are nullable, so a tournament may leave them unset, while Start is
        /// required.
        /// </summary>
        [ProtoMember(5)]
        public DateTime? End { get; set; }

        [ProtoMember(6)]
        public DateTime? LastEntry { get; set; }

        [ProtoMember(7)]
        public TournamentType Type { get; set; }

        [ProtoMember(8)]
        public List<TournamentCommodity> EntryCost { get; set; }

        [ProtoMember(9)]
        public TournamentStatus Status { get; set; }

        [ProtoMember(10)]
        public string IconUrl { get; set; }
    }
}
