/*
 * Declares the protobuf-net wire contracts for the dice game's API data: tower status and tower
 * lists, single turns, and PvE games with their player and opponent. A PvE response is a
 * PvEGameStateModel that wraps a PvEGameModel. That game holds a PvEPlayerModel, a
 * PvEOpponentModel and TurnModel rolls. Subclasses add their own members under tag numbers above
 * their base's tags, such as 101 and 201, so the two sets don't collide. Completed-achievement
 * arrays fall back to a shared empty array, so readers never see null.
 */
using System;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class TowerStatusModel : TowerPositionModel
    {
        [ProtoMember(1)]
        public MasterChallengeStatus MasterChallengeStatus { get; set; }

        [ProtoMember(2)]
        public int ExpirationCost { get; set; }

        [ProtoMember(3)]
        public string ExpirationCostKey { get; set; }

        [ProtoMember(4)]
        public bool NeverPlayed { get; set; }

        /// <summary>
        /// The nullable times are only written when set, so a missing window stays null rather than
        /// becoming DateTime.MinValue. GameCreatedDate is the exception and is always a value.
        /// </summary>
        [ProtoMember(5)]
        public DateTime? EntryStartTime { get; set; }

        [ProtoMember(6)]
        public DateTime? EntryEndTime { get; set; }

        [ProtoMember(7)]
        public DateTime? GameEndTime { get; set; }

        [ProtoMember(8)]
        public DateTime? CurrentTime { get; set; }

        [ProtoMember(9)]
        public DateTime? LastMoveDate { get; set; }

        [ProtoMember(10)]
        public DateTime GameCreatedDate { get; set; }

        [ProtoMember(11)]
        public string GameId { get; set; }

        [ProtoMember(12)]
        public int StreakCount { get; set; }

        /// <summary>
        /// Two separate TowerPositionModel slots let an overall best and a current best be sent
        /// side by side.
        /// </summary>
        [ProtoMember(13)]
        public TowerPositionModel HighestDefeatedChallenge { get; set; }

        [ProtoMember(14)]
        public TowerPositionModel CurrentHighestDefeatedChallenge { get; set; }
        
        [ProtoMember(15)]
        public ResurrectionOptionModel ResurrectionOption { get; set; }

        [ProtoMember(16)]
        public int? PayAheadCost { get; set; }

        [ProtoMember(17)]
        public string PayAheadCostKey { get; set; }

        [ProtoMember(18)]
        public int TowerCompletionCount { get; set; }
    }

    [ProtoContract]
    public class TowerStatusResponse
    {
        [ProtoMember(1)]
        public TowerStatusModel Status { get; set; }
    }

    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class TowersResponse
    {
        [ProtoMember(1)]
        public TowerInfoModel[] Towers { get; set; }
    }

    [ProtoContract]
    public class TurnModel
    {
        /// <summary>
        /// Declaring the state-copying constructor removes the implicit parameterless one, so this
        /// explicit one keeps plain construction available.
        /// </summary>
        public TurnModel()
        {
        }

        /// <summary>
        /// Copies category, points and dice from the inspector state. A null state throws on the
        /// first property read.
        /// </summary>
        public TurnModel(IAchievementInspectorRollCategoryWithPoints state)
        {
            Category = state.Category;
            Points = state.Points;
            Dice = state.Dice;
        }

        [ProtoMember(1)]
        public RollCategory Category { get; set; }

        /// <summary>
        /// Has no ProtoMember, so it is never serialized and is recomputed from Category on each
        /// read. For example, a Category whose enum value is 3 gives 3.
        /// </summary>
        public int CategoryOrdinal { get { return (int)Category; } }

        [ProtoMember(2)]
        public int Points { get; set; }

        [ProtoMember(3)]
        public int[] Dice { get; set; }
    }

    [ProtoContract]
    public class PvEGameModel
    {
        [ProtoMember(1)]
        public string Id { get; set; }

        [ProtoMember(2)]
        public int CurrentPlayerId { get; set; }

        [ProtoMember(3)]
        public int? WinningPlayerId { get; set; }

        [ProtoMember(4)]
        public PvEGameStatus Status { get; set; }

        /// <summary>
        /// Serialized under tag 5 next to Status under tag 4, but both read and write the same
        /// Status field. Whichever tag is deserialized last decides the value; setting 2 stores
        /// (PvEGameStatus)2.
        /// </summary>
        [ProtoMember(5)]
        public int StatusOrdinal
        {
            get { return (int)Status; }
            set { Status = (PvEGameStatus)value; }
        }

        [ProtoMember(6)]
        public PvEPlayerModel Player { get; set; }

        [ProtoMember(7)]
        public PvEOpponentModel Opponent { get; set; }

        [ProtoMember(8)]
        public DateTime? LastMoveDate { get; set; }

        [ProtoMember(9)]
        public DateTime? GameOverDate { get; set; }

        [ProtoMember(10)]
        public DateTime? Expiration { get; set; }

        [ProtoMember(17)]
        public TurnModel LastRoll { get; set; }
    }

    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class PvEGameResponse : PvEGameStateModel
    {
    }

    [ProtoContract]
    public class PvEGameStateModel
    {
        [ProtoMember(1)]
        public PvEGameModel Game { get; set; }

        [ProtoMember(2)]
        public int GlobalBonusRollCount { get; set; }
    }

    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class PvEMutateGameResponse : PvEGameResponse
    {
        private AchievementWithProgress[] _completedAchievements;

        /// <summary>
        /// The getter substitutes the shared empty array when nothing was set or received, so
        /// callers can loop without a null check. Setting null falls back to it again.
        /// </summary>
        [ProtoMember(201)]
        public AchievementWithProgress[] CompletedAchievements { get { return _completedAchievements ?? EmptyAchievements; } set { _completedAchievements = value; } }

        /// <summary>
        /// A zero-length array can't change, so one static instance is shared by every response.
        /// </summary>
        private static readonly TorneVik.Common.AchievementWithProgress[] EmptyAchievements = new TorneVik.Common.AchievementWithProgress[0];
    }

    [ProtoContract]
    public class PvEOpponentModel
    {
        [ProtoMember(1)]
        public int UserId { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public string DisplayName { get; set; }

        [ProtoMember(4)]
        public int ProjectedScore { get; set; }

        [ProtoMember(5)]
        public EquippedVanityItemsModel EquippedVanityItems { get; set; }

        [ProtoMember(6)]
        public int Score { get; set; }

        [ProtoMember(7)]
        public ClientGameStateModel State { get; set; }

        [ProtoMember(8)]
        public TurnModel LastRoll { get; set; }

        [ProtoMember(9)]
        public int StateVersion { get; set; }

        [ProtoMember(10)]
        public DoOverStatusModel DoOverStatus { get; set; }

        [ProtoMember(11)]
        public string Picture { get; set; }
    }

    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class PvEPlayTurnResponse
    {
        /// <summary>
        /// Holds several game states in one reply, each with its own game and global bonus roll
        /// count.
        /// </summary>
        [ProtoMember(1)]
        public PvEGameStateModel[] States { get; set; }

        private AchievementWithProgress[] _completedAchievements;

        /// <summary>
        /// Uses the same null-to-empty fallback as PvEMutateGameResponse, but under tag 2 because
        /// this class has no base members.
        /// </summary>
        [ProtoMember(2)]
        public AchievementWithProgress[] CompletedAchievements { get { return _completedAchievements ?? EmptyAchievements; } set { _completedAchievements = value; } }

        private static readonly TorneVik.Common.AchievementWithProgress[] EmptyAchievements = new TorneVik.Common.AchievementWithProgress[0];
    }

    [ProtoContract]
    public class PvEPlayerModel : PvEOpponentModel
    {
        /// <summary>
        /// Tags 101 and 102 sit above the opponent tags 1–11, so player-only data never clashes
        /// with the inherited fields.
        /// </summary>
        [ProtoMember(101)]
        public int[] RolledDice { get; set; }

        [ProtoMember(102)]
        public int GameBonusRollCount { get; set; }
    }
}
