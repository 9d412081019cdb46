/*
 * Carries one game's state to a client as a protobuf-net contract. The GameDto constructor copies
 * the shared game fields and wraps each present player in a PlayerInfoDto. Viewer-specific fields
 * such as the opponent details, IsYourTurn, UsersTurn, UnreadMessageCount and Version are left at
 * their defaults for the caller to fill. The computed flags IsPhantom, IsGiftingGame, IsTreeClimb
 * and IsGameOver are derived from stored fields and are not serialized, since they carry no
 * ProtoMember attribute.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;
using TorneVik.Dice.Common.GiftingGame;

namespace TorneVik.Dice.Common
{
    /// <summary>
    /// The numbers in the ProtoMember attributes are the wire tags, so changing one makes already
    /// serialized messages decode into the wrong property.
    /// </summary>
    [ProtoContract]
    public class GameInfoDto
    {
        /// <summary>
        /// Parameterless constructor for deserialization and for callers that set every field
        /// themselves.
        /// </summary>
        public GameInfoDto() { }

        /// <summary>
        /// Copies fields one by one from game, so a null game throws NullReferenceException on the
        /// first access. CreatedDate, StartContext, the tournament, season and reward fields, and
        /// the viewer-specific fields are not copied here.
        /// </summary>
        public GameInfoDto(GameDto game)
        {
            GameId = game.GameId;
            LastMove = game.LastMove;
            LastMoveDate = game.LastMoveDate;
            Expiration = game.Expiration;
            GameOverDate = game.GameOverDate;
            IsRanked = game.IsRanked;
            LastRoll = game.LastRoll;
            PhantomUserId = game.PhantomUserId;
            PhantomUserType = game.PhantomUserType;
            ResigningPlayerId = game.ResigningPlayerId;
            SitAndGoRoomId = game.SitAndGoRoomId;
            SitAndGoTierId = game.SitAndGoTierId;
            Status = game.Status;
            TimeLimitLastTurnDate = game.TimeLimitLastTurnDate;
            TurnTimeLimitMinutes = game.TurnTimeLimitMinutes;
            WinningPlayerId = game.WinningPlayerId;

            // A missing player leaves the matching property null rather than holding an empty
            // PlayerInfoDto, so readers must check Player1 and Player2 for null.
            if (game.Player1 != null)
            {
                Player1 = new PlayerInfoDto(game.Player1);
            }

            if (game.Player2 != null)
            {
                Player2 = new PlayerInfoDto(game.Player2);
            }

            // These objects are assigned as they are, not wrapped in new DTOs the way the players
            // are.
            PvPWageringTier = game.PvPWageringTier;
            Player1Gift = game.Player1Gift;
            Player2Gift = game.Player2Gift;

            TreeClimbKey = game.TreeClimbKey;
            Outcome = game.Outcome;
        }

        [ProtoMember(1)]
        public string GameId { get; set; }

        [ProtoMember(2)]
        public DateTime CreatedDate { get; set; }

        [ProtoMember(3)]
        public int OpponentUserId { get; set; }

        [ProtoMember(4)]
        public string OpponentName { get; set; }

        [ProtoMember(5)]
        public string OpponentDisplayName { get; set; }

        [ProtoMember(6)]
        public bool IsYourTurn { get; set; }

        [ProtoMember(7)]
        public PlayerInfoDto Player1 { get; set; }

        [ProtoMember(8)]
        public PlayerInfoDto Player2 { get; set; }

        [ProtoMember(9)]
        public string OpponentPictureUrlSmall { get; set; }

        [ProtoMember(10)]
        public string OpponentPictureUrlMedium { get; set; }

        [ProtoMember(11)]
        public StartContext StartContext { get; set; }

        [ProtoMember(12)]
        public DateTime? LastMoveDate { get; set; }

        [ProtoMember(13)]
        public string LastMove { get; set; }

        [ProtoMember(14)]
        public LastRollDto LastRoll { get; set; }

        [ProtoMember(15)]
        public int UsersTurn { get; set; }

        [ProtoMember(16)]
        public int UnreadMessageCount { get; set; }

        [ProtoMember(17)]
        public ulong Version { get; set; }

        [ProtoMember(18)]
        public GameStatus Status { get; set; }

        [ProtoMember(19)]
        public int? SeasonProgress { get; set; }

        [ProtoMember(20)]
        public int? WinningPlayerId { get; set; }

        [ProtoMember(21)]
        public int? ResigningPlayerId { get; set; }

        [ProtoMember(22)]
        public DateTime? GameOverDate { get; set; }

        [ProtoMember(23)]
        public string TournamentId { get; set; }

        [ProtoMember(24)]
        public TournamentType? TournamentType { get; set; }

        [ProtoMember(25)]
        public DateTime? Expiration { get; set; }

        [ProtoMember(26)]
        public int? SitAndGoTierId { get; set; }

        [ProtoMember(27)]
        public string SitAndGoRoomId { get; set; }

        /// <summary>
        /// Both parts must be set: a type with a null or empty id gives false, and so does an id
        /// with no type. It is recomputed from tags 28 and 29 on each read.
        /// </summary>
        public bool IsPhantom => PhantomUserType != null && !String.IsNullOrEmpty(PhantomUserId);

        [ProtoMember(28)]
        public PhantomUserType? PhantomUserType { get; set; }

        [ProtoMember(29)]
        public string PhantomUserId { get; set; }

        [ProtoMember(30)]
        public bool IsRanked { get; set; }

        [ProtoMember(31)]
        public RankedPlayAnteRewardData PlayerCreatedRankedPlayAnteRewards { get; set; }

        [ProtoMember(32)]
        public RankedPlayAnteRewardData Player2RankedPlayAnteRewards { get; set; }

        [ProtoMember(33)]
        public int? TurnTimeLimitMinutes { get; set; }

        [ProtoMember(34)]
        public DateTime? TimeLimitLastTurnDate { get; set; }

        [ProtoMember(35)]
        public EndGameRewardContext EndGameRewardContext { get; set; }

        [ProtoMember(36)]
        public Dictionary<string, List<RewardModel>> CommunityEventsPvPRewards { get; set; }

        [ProtoMember(39)]
        public PvPWageringTierDto PvPWageringTier { get; set; }

        [ProtoMember(40)]
        public GiftRewardDto Player1Gift { get; set; }

        [ProtoMember(41)]
        public GiftRewardDto Player2Gift { get; set; }
        /// <summary>
        /// True when at least one side has a gift, so a game where only Player2 gave still counts.
        /// </summary>
        public bool IsGiftingGame => Player1Gift != null || Player2Gift != null;

        [ProtoMember(42)]
        public string TreeClimbKey { get; set; }
        /// <summary>
        /// Any non-null key marks the game as a tree climb.
        /// </summary>
        public bool IsTreeClimb => TreeClimbKey != null;

        /// <summary>
        /// Outcome is stored separately from Status, and IsGameOver below looks only at Status.
        /// </summary>
        [ProtoMember(43)]
        public GameOutcome Outcome { get; set; }

        /// <summary>
        /// The same five terminal statuses as Game.IsGameOver count as over.
        /// </summary>
        public bool IsGameOver => Status == GameStatus.TimedOut || Status == GameStatus.Declined || Status == GameStatus.Complete || Status == GameStatus.Resigned || Status == GameStatus.Cancelled;

        /// <summary>
        /// Shows the status, opponent, turn and last move, and LastRoll is formatted by its own
        /// ToString.
        /// </summary>
        public override string ToString()
        {
            return $"[GameInfoDto Status={Status} OpponentName={OpponentName} IsYourTurn={IsYourTurn} LastMove={LastMove} LastRoll={LastRoll}]";
        }
    }
}
