/*
 * Protobuf contract for a user's public profile: identity, picture, level and star figures, player
 * type, equipped vanity items, behaviors and presence. PopulateFromUser fills only the identity
 * fields from a UserDto, and the other fields are set separately.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class UserInfo
    {

        /// <summary>
        /// Behaviors starts as an empty list, so a newly constructed instance never reports null
        /// behaviors.
        /// </summary>
        public UserInfo()
        {
            this.Behaviors = new List<UserBehaviorDto>();
        }

        /// <summary>
        /// Copies only Id, Name, UserPicture and PlayerType, and every other field keeps its value.
        /// A null userDto throws NullReferenceException.
        /// </summary>
        public void PopulateFromUser(UserDto userDto)
        {
            this.UserId = userDto.Id;
            this.Name = userDto.Name;
            this.UserPicture = userDto.UserPicture;
            this.PlayerType = userDto.PlayerType;
        }

        [ProtoMember(1)]
        public int UserId { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public string DisplayName { get; set; }

        [ProtoMember(4)]
        public UserPicture UserPicture { get; set; }

        [ProtoMember(5)]
        public int TotalStarsEarned { get; set; }

        [ProtoMember(6)]
        public int Level { get; set; }

        [ProtoMember(7)]
        public PlayerType PlayerType { get; set; }

        [ProtoMember(8)]
        public int StarLevel { get; set; }

        [ProtoMember(9)]
        public EquippedVanityItems EquippedVanityItems { get; set; }

        [ProtoMember(10)]
        public List<UserBehaviorDto> Behaviors { get; set; }

        [ProtoMember(11)]
        public Presence.PresenceDto Presence { get; set; }

        /// <summary>
        /// Obsolete with error set to true, so any use fails to compile. It is not a ProtoMember,
        /// so it is never serialized, and it yields null when UserPicture is null.
        /// </summary>
        [Obsolete("remove after dice unity is out", true)]
        public string PictureUrlSmall { get { return this.UserPicture?.Small; } }
        [Obsolete("remove after dice unity is out", true)]
        public string PictureUrlMedium { get { return this.UserPicture?.Medium; } }
        [Obsolete("remove after dice unity is out", true)]
        public string PictureUrlLarge { get { return this.UserPicture?.Large; } }

    }
}
