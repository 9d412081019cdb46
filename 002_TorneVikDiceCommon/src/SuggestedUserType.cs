/*
 * Kinds of suggested user, serialized by protobuf-net under their explicit numbers. Unknown is
 * zero, so it is the value of any default-initialized field.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [JsonNumeric]
    [ProtoBuf.ProtoContract()]
    public enum SuggestedUserType
    {
        [ProtoBuf.ProtoEnum]
        Unknown = 0,
        [ProtoBuf.ProtoEnum]
        Facebook = 1,
        [ProtoBuf.ProtoEnum]
        Buddy = 2,
        [ProtoBuf.ProtoEnum]
        Bot = 3,
        /// <summary>
        /// The numbering jumps from 3 to 7 here, so 4 to 6 match no member.
        /// </summary>
        [ProtoBuf.ProtoEnum]
        FacebookFriendsWithoutAccounts = 7,
        [ProtoBuf.ProtoEnum]
        BotBuddy = 8,
        [ProtoBuf.ProtoEnum]
        RandomBots = 9,
        [ProtoBuf.ProtoEnum]
        PromotedBuddy = 10,
        [ProtoBuf.ProtoEnum]
        MatchOfTheDay = 11
    }
}
