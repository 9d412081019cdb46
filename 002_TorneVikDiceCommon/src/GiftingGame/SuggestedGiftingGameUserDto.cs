/*
 * Protobuf entry for one suggested gifting-game user, with the user's info, the number of games
 * played and an AlreadyOwned flag.
 */
namespace TorneVik.Dice.Common.GiftingGame
{
    using ProtoBuf;
    using System;
    using TorneVik.Common;

    [ProtoContract]
    public class SuggestedGiftingGameUserDto
    {
        public SuggestedGiftingGameUserDto() { }

        [ProtoMember(1)]
        public UserInfo User { get; set; }

        [ProtoMember(2)]
        public Int32 GamesPlayed { get; set; }

        [ProtoMember(3)]
        public Boolean AlreadyOwned { get; set; }
    }
}
