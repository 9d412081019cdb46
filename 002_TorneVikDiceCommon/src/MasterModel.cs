/*
 * Describes a master: an id, a name, a theme name with its colour settings, and four avatar image
 * paths. The paths come as normal and large sizes, each with a locked variant.
 */
namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public class MasterModel
    {
        [ProtoBuf.ProtoMember(1)]
        public string Id { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public string Name { get; set; }

        [ProtoBuf.ProtoMember(3)]
        public string Theme { get; set; }

        /// <summary>
        /// Theme and ThemeSettings are independent members, and nothing here keeps them consistent.
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public MasterThemeModel ThemeSettings { get; set; }

        [ProtoBuf.ProtoMember(5)]
        public string AvatarPath { get; set; }

        [ProtoBuf.ProtoMember(6)]
        public string AvatarPathLarge { get; set; }

        [ProtoBuf.ProtoMember(7)]
        public string LockedAvatarPath { get; set; }

        [ProtoBuf.ProtoMember(8)]
        public string LockedAvatarPathLarge { get; set; }
    }
}
