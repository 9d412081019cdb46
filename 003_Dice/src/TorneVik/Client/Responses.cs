/*
 * Declares the protobuf-net message shapes that the Dice routes send and receive. Each type's
 * members are matched on the wire only by their ProtoMember numbers. Renaming a property is
 * therefore invisible to the peer, while renumbering one or reusing a freed number breaks decoding
 * in both directions. Four request types derive from DiceCreateGameRequestBase and add their
 * fields to that shared base.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;
using TorneVik.Common.Presence;
using TorneVik.Dice.Common;

namespace TorneVik.Client.Services
{
    // Bodies and replies of the game's own routes (DiceNetworkRequestFactory) that the shared
    // parts do not define. Field numbers follow the neighbouring contracts: 1.. for a type of its
    // own, 101.. for the members a subclass adds.

    [ProtoContract]
    public class BlockListRequest : Request
    {
        [ProtoMember(1)]
        public string BuddyName { get; set; }

        /// <summary>
        /// Being nullable, an unset id is left out of the message entirely rather than sent as 0,
        /// so the receiver can tell "no id" apart from id zero.
        /// </summary>
        [ProtoMember(2)]
        public int? BuddyId { get; set; }
    }

    [ProtoContract]
    public class BlockListItemsResponse
    {
        [ProtoMember(1)]
        public List<BlockListItem> Items { get; set; }
    }

    [ProtoContract]
    public class BuddyListItem
    {
        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public string PictureUrlLarge { get; set; }

        [ProtoMember(4)]
        public EquippedVanityItems EquippedVanityItems { get; set; }

        [ProtoMember(5)]
        public PresenceDto Presence { get; set; }
    }

    [ProtoContract]
    public class BuddyListItemsResponse
    {
        [ProtoMember(1)]
        public List<BuddyListItem> Items { get; set; }
    }

    [ProtoContract]
    public class ClaimRewardResponse
    {
        [ProtoMember(1)]
        public List<CommodityAndQuantityModel> RewardsReceived { get; set; }
    }

    /// <summary>
    /// The constraint lets one contract carry leaderboard rows typed with any UserInfo subclass.
    /// </summary>
    [ProtoContract]
    public class LeaderboardResponse<T> where T : UserInfo
    {
        [ProtoMember(1)]
        public List<LeaderboardEntry<T>> Leaderboard { get; set; }
    }

    [ProtoContract]
    public class LeaderboardUserInfoResponse
    {
        /// <summary>
        /// This is the only list here created up front, so an empty leaderboard decodes to an empty
        /// list. In the other replies, a list with no items on the wire is left null.
        /// </summary>
        [ProtoMember(1)]
        public List<LeaderboardUserInfoEntry> Leaderboard { get; set; } = new List<LeaderboardUserInfoEntry>();
    }

    /// <summary>
    /// With no members, any body decodes to an empty instance.
    /// </summary>
    [ProtoContract]
    public class RedeemScratcherResponse
    {
    }

    [ProtoContract]
    public class ScratcherManifestResponse
    {
        [ProtoMember(1)]
        public Dictionary<string, InventoryAdjustmentDto> ScratcherInventoryAdjustments { get; set; }
    }

    [ProtoContract]
    public class SitAndGoListModel
    {
        [ProtoMember(1)]
        public List<SitAndGoTierModel> ActiveTiers { get; set; }
    }

    [ProtoContract]
    public class SitAndGoPlayerEntriesModel
    {
        [ProtoMember(1)]
        public string Version { get; set; }

        [ProtoMember(2)]
        public List<SitAndGoPlayerModel> Entries { get; set; }
    }

    [ProtoContract]
    public class UsersStatsResponse
    {
        /// <summary>
        /// The key is a long, so the user ids here use the 64-bit range, unlike the int Id of
        /// BuddyListItem.
        /// </summary>
        [ProtoMember(1)]
        public Dictionary<long, StatsResponse> StatsResponsesPerUser { get; set; }
    }

    [ProtoContract]
    public class DiceCreateRandomGameRequest : DiceCreateGameRequestBase
    {
        /// <summary>Asks for a bot opponent.</summary>
        [ProtoMember(101)]
        public bool FembotLust { get; set; }

        [ProtoMember(102)]
        public bool IsTutorialGame { get; set; }
    }

    [ProtoContract]
    public class DiceCreateTournamentGameRequest : DiceCreateGameRequestBase
    {
        [ProtoMember(101)]
        public string TournamentId { get; set; }

        [ProtoMember(102)]
        public string ExpectedEntryCommodityKey { get; set; }

        [ProtoMember(103)]
        public int ExpectedEntryCost { get; set; }

        [ProtoMember(104)]
        public bool IncentivizedVideoOverrideCost { get; set; }
    }

    [ProtoContract]
    public class DiceCreateSitAndGoGameRequest : DiceCreateGameRequestBase
    {
        /// <summary>
        /// Sibling subclasses may reuse 101 to 103 with different meanings, because each subclass
        /// numbers its own members separately.
        /// </summary>
        [ProtoMember(101)]
        public int SitAndGoTierId { get; set; }

        [ProtoMember(102)]
        public string ExpectedEntryCommodityKey { get; set; }

        [ProtoMember(103)]
        public int ExpectedEntryCost { get; set; }
    }

    [ProtoContract]
    public class DiceCreateRankedGameRequest : DiceCreateGameRequestBase
    {
        [ProtoMember(101)]
        public string SeasonKey { get; set; }

        [ProtoMember(102)]
        public string ExpectedEntryCommodityKey { get; set; }

        [ProtoMember(103)]
        public int ExpectedEntryCost { get; set; }
    }
}
