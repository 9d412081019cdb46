using System;
using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// Tournaments Ticket Object Transfer
    /// </summary>
    [ProtoContract]
    public class TournamentTicketDto
    {        
        /// <summary>
        /// Ticket Id
        /// </summary>
        [ProtoMember(1)]
        public virtual string Id { get; set; }

        /// <summary>
        /// Tournament Id
        /// </summary>
        [ProtoMember(2)]
        public virtual string TournamentId { get; set; }

        /// <summary>
        /// Game
        /// </summary>
        [ProtoMember(3)]
        public virtual int? Game { get; set; }

        /// <summary>
        /// Type of Tournament
        /// </summary>
        [ProtoMember(4)]
        public virtual TournamentType? TournamentType { get; set; }

        /// <summary>
        /// Subtype of Tournament
        /// </summary>
        [ProtoMember(5)]
        public virtual TournamentSubType? TournamentSubType { get; set; }

        /// <summary>
        /// Begin date
        /// </summary>
        [ProtoMember(6)]
        public virtual DateTime? Available { get; set; }

        /// <summary>
        /// End date
        /// </summary>
        [ProtoMember(7)]
        public virtual DateTime? Expiration { get; set; }
    }
}
