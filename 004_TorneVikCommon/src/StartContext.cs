/*
 * Numbers the contexts a game can be started from, for protobuf and numeric JSON.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// Where in the client a game was started from; sent with the create request and kept on the
    /// game.
    /// </summary>
    [JsonNumeric]
    [ProtoContract]
    public enum StartContext
    {
        /// <summary>
        /// Default is the only member with an explicit number. It is also the value of any
        /// StartContext field never set, because an enum's default is 0.
        /// </summary>
        [ProtoEnum]
        Default = 0,
        /// <summary>
        /// From here on each member takes the next number in declaration order. So Standard is 1,
        /// Quickmatch is 4, Challenge is 9, Tournaments is 25 and FastPlay is 33.
        /// </summary>
        [ProtoEnum]
        Standard,
        [ProtoEnum]
        PlayButton,
        [ProtoEnum]
        MainView,
        [ProtoEnum]
        Quickmatch,
        [ProtoEnum]
        Rematch,
        [ProtoEnum]
        RematchBuddy,
        [ProtoEnum]
        FacebookRematch,
        [ProtoEnum]
        AutoReplay,
        [ProtoEnum]
        Challenge,
        [ProtoEnum]
        Friendly,
        [ProtoEnum]
        PlayerInvite,
        [ProtoEnum]
        InviteFlow,
        [ProtoEnum]
        SuggestedMatch,
        [ProtoEnum]
        SuggestedUsers,
        [ProtoEnum]
        Deeplink,
        [ProtoEnum]
        Block,
        [ProtoEnum]
        Extension,
        [ProtoEnum]
        BitNeedsSecondTurn,
        [ProtoEnum]
        CreateGameV2,
        [ProtoEnum]
        EndOfTurnPromo,
        [ProtoEnum]
        PromotionPopup,
        [ProtoEnum]
        MatchOfTheDay,
        [ProtoEnum]
        DiceDuelsCarousel,
        [ProtoEnum]
        RankedPlayLeaderboard,
        [ProtoEnum]
        Tournaments,
        [ProtoEnum]
        TournamentDeepLink,
        [ProtoEnum]
        TournamentCountdown,
        [ProtoEnum]
        TournamentCardUnlockConfirm,
        [ProtoEnum]
        DailyTournamentCell,
        [ProtoEnum]
        EnteredTournamentCell,
        [ProtoEnum]
        StandingsViewEnterAgain,
        [ProtoEnum]
        ViewLeaderboard,
        [ProtoEnum]
        FastPlay,
        [ProtoEnum]
        FastPlayLeaderboard,
        /// <summary>
        /// This member is 35. New members go after it, because inserting one earlier would shift
        /// the number of every member that follows and change the meaning of values already sent.
        /// </summary>
        [ProtoEnum]
        FastPlayTierEntryTransactionLobby
    }
}
