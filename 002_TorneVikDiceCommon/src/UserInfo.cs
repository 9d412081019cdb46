/*
 * Defines serialized dice-specific DTOs: a commodity record with optional display and ranking
 * fields, and two leaderboard response wrappers. The wrappers rebuild generic leaderboard
 * responses over DiceUserInfo as lists of LeaderboardDiceUserInfoEntry. Each wrapper constructor
 * walks the source leaderboard in order and copies user id, rank, display rank, score and player
 * into a new entry. It sizes the new list to the source count up front.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneVik.Common;
using ProtoBuf;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(CommodityManifestResponse<>))]
    public class DiceCommodityDto : CommodityDto
    {
        /// <summary>
        /// Every field here is nullable, so an unset value stays null rather than defaulting to 0
        /// or false.
        /// </summary>
        [ProtoMember(1)]
        public bool? UnknownScratcher { get; set; }

        [ProtoMember(2, IsRequired = false)]
        public int? FeaturePriority { get; set; }

        [ProtoMember(3, IsRequired = false)]
        public int? Rarity { get; set; }

        [ProtoMember(4, IsRequired = false)]
        public string FrameName { get; set; }

        [ProtoMember(5, IsRequired = false)]
        public int? FrameLevel { get; set; }

        [ProtoMember(6, IsRequired = false)]
        public int? StoreRarity { get; set; }
    }

    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class BuddiesLeaderboardDiceUserInfoResponse
    {
        /// <summary>
        /// Leaves all three lists null until they are assigned or filled by deserialization.
        /// </summary>
        public BuddiesLeaderboardDiceUserInfoResponse()
        {
        }

        /// <summary>
        /// Messages and InviteList are assigned by reference, so the new response shares those
        /// lists with r, and each Player object is shared rather than copied. r.Leaderboard must be
        /// non-null because its Count is read first.
        /// </summary>
        public BuddiesLeaderboardDiceUserInfoResponse(BuddiesLeaderboardResponse<DiceUserInfo> r)
        {
            this.Messages = r.Messages;
            this.InviteList = r.InviteList;
            this.Leaderboard = new List<LeaderboardDiceUserInfoEntry>(r.Leaderboard.Count);
            foreach (var e in r.Leaderboard)
            {
                this.Leaderboard.Add(new LeaderboardDiceUserInfoEntry() {
                    UserId = e.UserId,
                    Rank = e.Rank,
                    DisplayRank = e.DisplayRank,
                    Score = e.Score,
                    Player = e.Player
                });
            }
        }

        /// <summary>
        /// Unlike the buddies overload, this leaves InviteList and Messages null, and r.Leaderboard
        /// again must be non-null.
        /// </summary>
        public BuddiesLeaderboardDiceUserInfoResponse(SimpleLeaderboardResponse<DiceUserInfo> r)
        {
            this.Leaderboard = new List<LeaderboardDiceUserInfoEntry>(r.Leaderboard.Count);
            foreach (var e in r.Leaderboard)
            {
                this.Leaderboard.Add(new LeaderboardDiceUserInfoEntry { UserId = e.UserId, Rank = e.Rank, DisplayRank = e.DisplayRank, Score = e.Score, Player = e.Player });
            }
        }

        [ProtoMember(1)]
        public List<LeaderboardDiceUserInfoEntry> Leaderboard { get; set; }
        [ProtoMember(2)]
        public List<PlayerEntry> InviteList { get; set; }
        [ProtoMember(3)]
        public List<string> Messages { get; set; }
    }

    [ProtoContract]
    public class LeaderboardDiceUserInfoEntry
    {
        [ProtoMember(1)]
        public int UserId { get; set; }
        [ProtoMember(2)]
        public long Rank { get; set; }
        /// <summary>
        /// DisplayRank is nullable and carried separately from Rank, so a missing display value
        /// stays null.
        /// </summary>
        [ProtoMember(3)]
        public long? DisplayRank { get; set; }
        [ProtoMember(4)]
        public long Score { get; set; }
        [ProtoMember(5)]
        public DiceUserInfo Player { get; set; }
    }

    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class SimpleDiceUserInfoLeaderboardResponse
    {
        public SimpleDiceUserInfoLeaderboardResponse()
        {
        }

        public SimpleDiceUserInfoLeaderboardResponse(SimpleLeaderboardResponse<DiceUserInfo> r)
        {
            // A null source leaderboard is tolerated here: Leaderboard is then left null instead
            // of becoming an empty list.
            if(r.Leaderboard != null)
            {
                this.Leaderboard = new List<LeaderboardDiceUserInfoEntry>(r.Leaderboard.Count);
                foreach(var e in r.Leaderboard)
                {
                    this.Leaderboard.Add(new LeaderboardDiceUserInfoEntry { UserId = e.UserId, Rank = e.Rank, DisplayRank = e.DisplayRank, Score = e.Score, Player = e.Player });
                }
            }
        }

        [ProtoMember(1)]
        public List<LeaderboardDiceUserInfoEntry> Leaderboard { get; set; }
    }
}
