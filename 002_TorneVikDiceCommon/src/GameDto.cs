/*
 * Holds the serialized state of one two-player dice game: its players, turn, status, timestamps,
 * and the tournament, ranked, wagering, gifting and tree-climb details. Each ProtoMember number
 * identifies its field on the wire, so changing one stops older serialized data from mapping onto
 * the same property. The bool properties without ProtoMember are not serialized and are computed
 * from other fields on every read. The player lookups compare user ids against Player1 and then
 * Player2, and throw InvalidOperationException when neither matches.
 */
using System;
using ProtoBuf;
using TorneVik.Common;
using TorneVik.Dice.Common.GiftingGame;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class GameDto
    {
        [ProtoMember(1)]
        public string GameId { get; set; }

        [ProtoMember(2)]
        public DateTime CreatedDate { get; set; }

        [ProtoMember(3)]
        public DateTime? GameOverDate { get; set; }

        [ProtoMember(4)]
        public int CurrentPlayerId { get; set; }

        [ProtoMember(5)]
        public int? WinningPlayerId { get; set; }

        [ProtoMember(6)]
        public int? ResigningPlayerId { get; set; }

        [ProtoMember(7)]
        public GameStatus Status { get; set; }

        [ProtoMember(8)]
        public string LastMove { get; set; }

        [ProtoMember(9)]
        public DateTime? LastMoveDate { get; set; }

        [ProtoMember(10)]
        public LastRollDto LastRoll { get; set; }

        [ProtoMember(11)]
        public PlayerDto Player1 { get; set; }

        [ProtoMember(12)]
        public PlayerDto Player2 { get; set; }

        [ProtoMember(13)]
        public bool IsGameAccepted { get; set; }

        [ProtoMember(14)]
        public DateTime? AcceptedDate { get; set; }

        [ProtoMember(15)]
        public bool IsRandom { get; set; }

        [ProtoMember(16)]
        public ulong Version { get; set; }

        [ProtoMember(17)]
        public StartContext StartContext { get; set; }

        [ProtoMember(18)]
        public GameMode GameMode { get; set; }

        [ProtoMember(19)]
        public string TournamentId { get; set; }

        [ProtoMember(20)]
        public TournamentType? TournamentType { get; set; }

        [ProtoMember(21)]
        public DateTime? Expiration { get; set; }

        [ProtoMember(22)]
        public string TournamentEntryCommodityKey { get; set; }

        [ProtoMember(23)]
        public decimal TournamentPricePaid { get; set; }

        [ProtoMember(24)]
        public int? SitAndGoTierId { get; set; }

        [ProtoMember(25)]
        public string SitAndGoRoomId { get; set; }

        /// <summary>
        /// True only when both a phantom type and a non-empty phantom id are set. A type with an
        /// empty id gives false.
        /// </summary>
        public bool IsPhantom { get { return PhantomUserType.HasValue && !string.IsNullOrEmpty(PhantomUserId); } }

        [ProtoMember(26)]
        public PhantomUserType? PhantomUserType { get; set; }

        [ProtoMember(27)]
        public string PhantomUserId { get; set; }

        [ProtoMember(28)]
        public bool IsRanked { get; set; }

        [ProtoMember(29)]
        public RankedPlayAnteRewardData PlayerCreatedRankedPlayAnteRewards { get; set; }

        [ProtoMember(30)]
        public RankedPlayAnteRewardData Player2RankedPlayAnteRewards { get; set; }

        [ProtoMember(31)]
        public int? TurnTimeLimitMinutes { get; set; }

        [ProtoMember(32)]
        public DateTime? TimeLimitLastTurnDate { get; set; }

        [ProtoMember(35)]
        public GiftRewardDto Player1Gift { get; set; }

        [ProtoMember(36)]
        public GiftRewardDto Player2Gift { get; set; }

        /// <summary>
        /// Looks at the gift of whichever player holds the turn. With CurrentPlayerId 7 and
        /// Player1.UserId 7 it reads Player1Gift; with Player1.UserId 3 it reads Player2Gift.
        /// Unlike GetCurrentPlayer it does not throw when the current id matches neither player; it
        /// falls through to Player2Gift.
        /// </summary>
        public bool IsGiftingGame
        {
            get { return Player1.UserId != CurrentPlayerId ? Player2Gift != null : Player1Gift != null; }
        }

        [ProtoMember(37)]
        public PvPWageringTierDto PvPWageringTier { get; set; }

        [ProtoMember(38)]
        public string PvPWageringCounterChallengeForGameId { get; set; }

        [ProtoMember(39)]
        public string TreeClimbKey { get; set; }

        /// <summary>
        /// Only null counts as "not a tree climb", so an empty key still reports true.
        /// </summary>
        public bool IsTreeClimb { get { return TreeClimbKey != null; } }

        [ProtoMember(40)]
        public GameOutcome Outcome { get; set; }

        /// <summary>
        /// Player1 is checked first, so if both players shared an id, Player1 would be returned.
        /// The exception message carries all three ids and the GameId for diagnosis.
        /// </summary>
        public PlayerDto GetCurrentPlayer()
        {
            if (Player1.UserId == CurrentPlayerId)
            {
                return Player1;
            }
            else if (Player2.UserId == CurrentPlayerId)
            {
                return Player2;
            }

            throw new InvalidOperationException(string.Format("Current Player {0} is neither {1} or {2}. GameId: {3}",
                CurrentPlayerId, Player1.UserId, Player2.UserId, GameId));
        }

        /// <summary>
        /// Mirrors GetCurrentPlayer: a match on Player1 returns Player2 and the reverse. It throws
        /// under the same condition.
        /// </summary>
        public PlayerDto GetNonCurrentPlayer()
        {
            if (Player1.UserId == CurrentPlayerId)
            {
                return Player2;
            }
            else if (Player2.UserId == CurrentPlayerId)
            {
                return Player1;
            }

            throw new InvalidOperationException(string.Format("Current Player {0} is neither {1} or {2}. GameId: {3}",
                CurrentPlayerId, Player1.UserId, Player2.UserId, GameId));
        }

        /// <summary>
        /// Resolves an arbitrary user id rather than the turn holder. It throws when the id belongs
        /// to neither player, so a caller cannot pass an outsider's id and get a result back.
        /// </summary>
        public PlayerDto GetPlayer(int userId)
        {
            if (Player1.UserId == userId)
            {
                return Player1;
            }
            else if (Player2.UserId == userId)
            {
                return Player2;
            }

            throw new InvalidOperationException(string.Format("Player {0} is neither {1} or {2}. GameId: {3}",
                userId, Player1.UserId, Player2.UserId, GameId));
        }
    }
}
