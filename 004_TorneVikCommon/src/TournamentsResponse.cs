using System.Collections.Generic;
using ProtoBuf;


namespace TorneVik.Common
{
    /// <summary>
    /// Tournaments Tournament Response transfer object
    /// </summary>
    [ProtoContract]
    public class TournamentsResponse
    {
        /// <summary>
        /// Tournaments
        /// </summary>
        [ProtoMember(1)]
        public List<TournamentDto> Tournaments { get; set; }
    }
}
