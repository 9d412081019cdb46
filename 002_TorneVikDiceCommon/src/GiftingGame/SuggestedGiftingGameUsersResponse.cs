/*
 * Protobuf response payload that lists the suggested gifting-game users.
 */
namespace TorneVik.Dice.Common.GiftingGame
{
    using System.Collections.Generic;

    using ProtoBuf;
    using TorneVik.Common;

    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class SuggestedGiftingGameUsersResponse
    {
        /// <summary>
        /// The list starts empty, so callers can add to a new instance without a null check.
        /// </summary>
        public SuggestedGiftingGameUsersResponse() { this.SuggestedUsers = new List<SuggestedGiftingGameUserDto>(); }

        [ProtoMember(1)]
        public List<SuggestedGiftingGameUserDto> SuggestedUsers { get; set; }
    }
}
