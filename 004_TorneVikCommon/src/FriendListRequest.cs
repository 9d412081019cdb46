/*
 * Asks for a friend list, carrying an access token and a flag as protobuf-net fields 1 and 2, with
 * no checks on either value.
 */
using System.ComponentModel.DataAnnotations;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class FriendListRequest
    {
        private string _facebookAccessToken;

        [ProtoMember(1)]
        public string FacebookAccessToken
        {
            get
            {
                return this._facebookAccessToken;
            }
            set
            {
                this._facebookAccessToken = value;
            }
        }

        /// <summary>
        /// False by default, so invitable friends are left out unless the caller sets this.
        /// </summary>
        private bool _includeInvitableFriends;

        [ProtoMember(2)]
        public bool IncludeInvitableFriends
        {
            get
            {
                return this._includeInvitableFriends;
            }
            set
            {
                this._includeInvitableFriends = value;
            }
        }
    }
}
