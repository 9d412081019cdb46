using System;
using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// Tournament Filter transfer object
    /// </summary>
    [ProtoContract]
    public class TournamentsFilter
    {        

        /// <summary>
        /// Type to filter by
        /// </summary>
        [ProtoMember(1)]
        public TournamentType Type { get; set; }

        /// <summary>
        /// Subtype to filter by. If not specified, all subtypes are returned
        /// </summary>
        [ProtoMember(2)]
        public TournamentSubType? SubType { get; set; }

        /// <summary>
        /// Maximum number of tournaments to obtain
        /// </summary>
        [ProtoMember(3)]
        public int? Count { get; set; }
    }
}
