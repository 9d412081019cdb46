/*
 * Represents a user as a protobuf-net contract whose identity is its Id alone. Equals, GetHashCode
 * and the == and != operators all compare only Id, so two instances with the same Id match however
 * their names or pictures differ. GetDisplayName picks the name to show and ToString builds on it.
 */
using System;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class UserDto
    {
        private int _id;

        [ProtoMember(1)]
        public int Id
        {
            get { return this._id; }
            set { this._id = value; }
        }

        private string _name;

        [ProtoMember(2)]
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        private string _displayName;

        [ProtoMember(3)]
        public string DisplayName
        {
            get { return this._displayName; }
            set { this._displayName = value; }
        }

        private UserPicture _userPicture;

        [ProtoMember(4)]
        public UserPicture UserPicture
        {
            get
            {
                return _userPicture;
            }
            set
            {
                _userPicture = value;
            }
        }

        private PlayerType _playerType;

        [ProtoMember(5)]
        public PlayerType PlayerType
        {
            get { return this._playerType; }
            set { this._playerType = value; }
        }


        /// <summary>
        /// Obsolete with the error flag, so any reference to these picture properties fails to
        /// compile; they carry no ProtoMember tag and each returns null when UserPicture is null.
        /// </summary>
        [Obsolete("remove after diece unity is out", true)]
        public string PictureUrlSmall
        {
            get { return UserPicture?.Small; }
        }

        [Obsolete("remove after diece unity is out", true)]
        public string PictureUrlMedium
        {
            get { return UserPicture?.Medium; }
        }

        [Obsolete("remove after diece unity is out", true)]
        public string PictureUrlLarge
        {
            get { return UserPicture?.Large; }
        }

        [Obsolete("remove after diece unity is out", true)]
        public string PictureXLarge
        {
            get { return UserPicture?.XLarge; }
        }

        [Obsolete("remove after diece unity is out", true)]
        public string PictureXXLarge
        {
            get { return UserPicture?.XXLarge; }
        }

        /// <summary>
        /// Falls back to Name only when DisplayName is null; an empty DisplayName is still
        /// returned.
        /// </summary>
        public string GetDisplayName()
        {
            return DisplayName ?? Name;
        }

        /// <summary>
        /// obj must be exactly a UserDto, so an instance of a subclass never matches through this
        /// overload even with the same Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(UserDto)) return false;
            return Equals((UserDto)obj);
        }

        public bool Equals(UserDto other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.Id == Id;
        }

        /// <summary>
        /// Hashes Id alone to agree with Equals; Id must not change while the object is in a hash
        /// set or used as a dictionary key, or lookups will miss it.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Goes through static object.Equals, which gives true for two nulls, false when only one
        /// is null, and otherwise calls the Id-based override: Id 7 against Id 7 gives true.
        /// </summary>
        public static bool operator ==(UserDto left, UserDto right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(UserDto left, UserDto right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// With Id 7, DisplayName null and Name abc, this returns id=7, name=abc.
        /// </summary>
        public override string ToString()
        {
            return string.Format("id={0}, name={1}", Id, GetDisplayName());
        }
    }
}
