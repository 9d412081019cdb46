/*
 * Describes a friend who can be invited: a token, a name, a picture link and a list of
 * IncentiveModel entries, as protobuf-net fields 1 to 4.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class InvitableFriendDto
    {
        private string _inviteToken;

        [ProtoMember(1)]
        public string InviteToken
        {
            get { return this._inviteToken; }
            set { this._inviteToken = value; }
        }

        private string _name;

        [ProtoMember(2)]
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        private string _pictureUrl;

        [ProtoMember(3)]
        public string PictureUrl
        {
            get { return this._pictureUrl; }
            set { this._pictureUrl = value; }
        }

        /// <summary>
        /// No constructor sets this list, so it stays null until assigned; callers must check for
        /// null before iterating.
        /// </summary>
        private List<IncentiveModel> _incentives;

        [ProtoMember(4)]
        public List<IncentiveModel> Incentives
        {
            get { return this._incentives; }
            set { this._incentives = value; }
        }
    }
}
