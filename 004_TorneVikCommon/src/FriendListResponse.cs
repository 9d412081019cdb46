/*
 * Holds the result of a friend list request as two protobuf-net list fields, the second holding
 * InvitableFriendDto entries.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtobufGenericType(typeof(Response<>))]
    [ProtoContract]
    public class FriendListResponse
    {
        /// <summary>
        /// Friends starts empty so readers get an empty list, not null, when no friends are set;
        /// InvitableFriends gets no such default and stays null until assigned.
        /// </summary>
        public FriendListResponse()
        {
            Friends = new List<FriendDto>();
        }

        private List<FriendDto> _friends;

        [ProtoMember(1)]
        public List<FriendDto> Friends
        {
            get
            {
                return _friends;
            }
            set
            {
                _friends = value;
            }
        }
        private List<InvitableFriendDto> _invitableFriends;

        [ProtoMember(2)]
        public List<InvitableFriendDto> InvitableFriends
        {
            get
            {
                return this._invitableFriends;
            }
            set
            {
                this._invitableFriends = value;
            }
        }
    }
}
