/*
 * Names the client's screen triggers, written as numbers in protobuf. No member has an explicit
 * value, so each takes its position from 0: MainMenu is 0, DMS is 9 and ViewVanityFrames is 17.
 * Inserting or reordering members changes the numbers of every member after that point.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum ScreenTrigger
    {
        [ProtoEnum]
        MainMenu,
        [ProtoEnum]
        Gameboard,
        [ProtoEnum]
        NavigateToGameboard,
        [ProtoEnum]
        OnCreateGameViewSegueComplete,
        [ProtoEnum]
        Active,
        [ProtoEnum]
        Tournament,
        [ProtoEnum]
        TournamentLobbyShown,
        [ProtoEnum]
        EventsScreenLoading,
        [ProtoEnum]
        CommunityEventRoad,
        [ProtoEnum]
        DMS,
        [ProtoEnum]
        DMSTowerView,
        [ProtoEnum]
        FtueDiceDuels,
        [ProtoEnum]
        TreeClimbLobby,
        [ProtoEnum]
        WageringLobby,
        [ProtoEnum]
        WeeklyChallengeLobby,
        [ProtoEnum]
        ViewAwardsAndPrizes,
        [ProtoEnum]
        ViewVanityDice,
        [ProtoEnum]
        ViewVanityFrames
    }
}
