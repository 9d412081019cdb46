/*
 * Invites a list of users to one tournament, extending Request as a protobuf contract with fields
 * 1 and 2.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class TournamentInviteRequest : Request
    {

        [ProtoMember(1)]
        public List<int> UserIds { get; set; }

        [ProtoMember(2)]
        public string TournamentId { get; set; }

        /// <summary>
        /// The parameterless constructor lets the serializer create an instance before filling its
        /// properties.
        /// </summary>
        public TournamentInviteRequest() {}


        /// <summary>
        /// Stores the given list reference as is, without copying it.
        /// </summary>
        public TournamentInviteRequest(List<int> userIds, string tournamentId)
        {
            UserIds = userIds;
            TournamentId = tournamentId;
        }

    }
}
