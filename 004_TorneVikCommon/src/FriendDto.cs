/*
 * Describes one friend entry as a protobuf-net contract in which every property simply stores and
 * returns its backing field. The ProtoMember numbers, not the order of declaration, fix each
 * value's place on the wire, so they must stay unchanged for data already serialized to read back
 * correctly. Nullable fields such as UserId and Level can be absent, while value-type fields like
 * HasDevice and the two dates fall back to their defaults when not set.
 */
using System;
using ProtoBuf;
using TorneVik.Common.Presence;

namespace TorneVik.Common
{
    [ProtoContract]
    public class FriendDto
    {
        private long _facebookUid;

        [ProtoMember(1)]
        public long FacebookUid
        {
            get
            {
                return _facebookUid;
            }
            set
            {
                _facebookUid = value;
            }
        }

        private string _facebookName;

        [ProtoMember(2)]
        public string FacebookName
        {
            get
            {
                return _facebookName;
            }
            set
            {
                _facebookName = value;
            }
        }

        /// <summary>
        /// Nullable, so a missing id reads as null rather than as 0; check HasValue before using
        /// it.
        /// </summary>
        private int? _userId;

        [ProtoMember(3)]
        public int? UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                _userId = value;
            }
        }

        private string _name;

        [ProtoMember(4)]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        private DateTime _addedDate;

        [ProtoMember(5)]
        public DateTime AddedDate
        {
            get
            {
                return _addedDate;
            }
            set
            {
                _addedDate = value;
            }
        }

        private DateTime _lastActiveDate;

        [ProtoMember(6)]
        public DateTime LastActiveDate
        {
            get
            {
                return _lastActiveDate;
            }
            set
            {
                _lastActiveDate = value;
            }
        }

        /// <summary>
        /// Defaults to false when never set, so a false value cannot be told apart from an unset
        /// one.
        /// </summary>
        private bool _hasDevice;

        [ProtoMember(7)]
        public bool HasDevice
        {
            get
            {
                return _hasDevice;
            }
            set
            {
                _hasDevice = value;
            }
        }

        private string _pictureUrlLarge;

        [ProtoMember(8)]
        public string PictureUrlLarge
        {
            get
            {
                return _pictureUrlLarge;
            }
            set
            {
                _pictureUrlLarge = value;
            }
        }

        /// <summary>
        /// Nullable like UserId, so an unknown level is null instead of 0.
        /// </summary>
        private int? _level;

        [ProtoMember(9)]
        public int? Level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
            }
        }

        private EquippedVanityItems _equippedVanityItems;

        [ProtoMember(10)]
        public EquippedVanityItems EquippedVanityItems
        {
            get
            {
                return _equippedVanityItems;
            }
            set
            {
                _equippedVanityItems = value;
            }
        }

        private PresenceDto _presence;

        /// <summary>
        /// Tag 12 sits above tag 11 in the source, which is harmless because protobuf-net matches
        /// members by tag number; a new member needs a number not already used here (1 to 12).
        /// </summary>
        [ProtoMember(12)]
        public PresenceDto Presence
        {
            get
            {
                return _presence;
            }
            set
            {
                _presence = value;
            }
        }

        private string _displayName;

        [ProtoMember(11)]
        public string DisplayName
        {
            get
            {
                return this._displayName;
            }
            set
            {
                this._displayName = value;
            }
        }
    }
}
