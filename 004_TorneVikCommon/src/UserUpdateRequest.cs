/*
 * Request that carries changes to a user's profile and settings, keyed by UserId, as ten
 * protobuf-net fields. The strings can be null and the four settings are nullable bools, so each
 * field can be left unset. The class only holds values and validates nothing.
 */
using ProtoBuf;
using System.Diagnostics;

namespace TorneVik.Common
{
    [ProtoContract]
    public class UserUpdateRequest : Request
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _userId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _displayName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _password;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _email;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _facebookAccessToken;
        /// <summary>
        /// bool? gives each of these four settings three states (null, true and false), so a
        /// request can send false as distinct from sending nothing.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? _facebookTimelineEnabled;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? _promotedBuddiesEnabled;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? _presenceEnabled;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? _isPvPWageringInvitesEnabled;

        /// <summary>
        /// UserId is a plain int, so it always has a value and reads 0 when never set.
        /// </summary>
        [ProtoMember(1)]
        public int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        [ProtoMember(2)]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [ProtoMember(3)]
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        [ProtoMember(4)]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        [ProtoMember(5)]
        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        [ProtoMember(6)]
        public string FacebookAccessToken
        {
            get { return _facebookAccessToken; }
            set { _facebookAccessToken = value; }
        }

        [ProtoMember(7)]
        public bool? FacebookTimelineEnabled
        {
            get { return this._facebookTimelineEnabled; }
            set { this._facebookTimelineEnabled = value; }
        }

        [ProtoMember(8)]
        public bool? PromotedBuddiesEnabled
        {
            get { return this._promotedBuddiesEnabled; }
            set { this._promotedBuddiesEnabled = value; }
        }

        [ProtoMember(9)]
        public bool? PresenceEnabled
        {
            get { return this._presenceEnabled; }
            set { this._presenceEnabled = value; }
        }

        /// <summary>
        /// The property drops the Is prefix that its backing field keeps; only field number 10 goes
        /// on the wire.
        /// </summary>
        [ProtoMember(10)]
        public bool? PvPWageringInvitesEnabled
        {
            get { return _isPvPWageringInvitesEnabled; }
            set { _isPvPWageringInvitesEnabled = value; }
        }
    }
}
