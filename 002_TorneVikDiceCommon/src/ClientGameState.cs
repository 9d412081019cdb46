/*
 * Per-player dice game state carried over protobuf: a scorecard, per-die arrays, turn counters and
 * flags, and a roll history. Initial() builds a fresh state through SetInitialValues. The score
 * methods all read GameBoard, a 13-slot card where -1 marks an empty slot; slots 0 to 5 form the
 * upper section and 6 to 12 the lower.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class ClientGameState : IAchievementInspectorClientGameState
    {
        public const string TURN_COUNT = "turnCount";
        public const string ROLL_DICE = "rollDice";
        public const string TIMESTAMP = "timestamp";
        public const string TURN_OVER = "turnOver";
        public const string LAST_PLAYED = "lastPlayed";
        public const string CURRENT_TURN = "currentTurn";
        public const string MOVE = "move";
        public const string GAME_OVER = "gameOver";
        public const string GAMEBOARD = "gameboard";
        public const string NEED_TO_PLAY = "needToPlay";

        public static ClientGameState Initial()
        {
            var state = new ClientGameState();
            state.SetInitialValues();
            return state;
        }

        /// <summary>
        /// Sets only the arrays and TurnCount, so TurnOver, LastPlayed, Move, GameOver, NeedsToPlay
        /// and Rolls keep whatever values they already had.
        /// </summary>
        public void SetInitialValues()
        {
            TurnCount = 0;
            RollDice = new bool[5];
            Timestamp = new byte[8]; // 8 bytes of 0
            GameBoard = Enumerable.Range(0, 13).Select(i => -1).ToArray();
            CurrentTurn = new int[5];
        }

        [ProtoMember(1)]
        public int TurnCount { get; set; }

        [ProtoMember(2)]
        public bool[] RollDice { get; set; }
        
        [ProtoMember(3)]
        public byte[] Timestamp { get; set; }

        [ProtoMember(4)]
        public bool TurnOver { get; set; }

        [ProtoMember(5)]
        public string LastPlayed { get; set; }

        [ProtoMember(6)]
        public int[] CurrentTurn { get; set; }

        [ProtoMember(7)]
        public int Move { get; set; }

        [ProtoMember(8)]
        public bool GameOver { get; set; }

        [ProtoMember(9)]
        public int[] GameBoard { get; set; }

        [ProtoMember(10)]
        public bool NeedsToPlay { get; set; }

        /// <summary>
        /// Rolls has no tag of its own and travels here under tag 11. It is converted to a
        /// dictionary on get and back to nested lists on set.
        /// </summary>
        [ProtoMember(11)]
        public Dictionary<int, List<Roll>> RollsContainer
        {
            get { return Rolls.ToListDictionary(); }
            set { Rolls = value.ToNestedList(); }
        }

        public List<List<Roll>> Rolls { get; set; }

        /// <summary>
        /// Example: upper slots 3, 8, 12, 16, 20, 24 give a bonus tally of 83, which is at least
        /// 63, so 35 is added to the upper and lower sums.
        /// </summary>
        public int GetScore()
        {
            var upperScoreForBonus = GetUpperScoreForBonus();
            var upperScore = GetUpperScore();
            var upperBonus = 0;
            if (upperScoreForBonus >= 63)
            {
                upperBonus = 35;
            }
            var lowerScore = GetLowerScore();
            var gameScore = upperScore + upperBonus + lowerScore;
            return gameScore;
        }

        public IEnumerable<int> GetUpperBoard()
        {
            return GameBoard.Take(6);
        }

        public IEnumerable<int> GetLowerBoard()
        {
            return GameBoard.Skip(6);
        }

        /// <summary>
        /// Values of 50 or more count 50 less here, so a slot holding 58 adds 8 to the bonus tally
        /// but 58 to GetUpperScore.
        /// </summary>
        public int GetUpperScoreForBonus()
        {
            return GetUpperBoard().Where(s => s >= 0).Select(s => s < 50 ? s : s - 50).Sum();
        }

        public int GetUpperScore()
        {
            return GetUpperBoard().Where(s => s >= 0).Sum();
        }

        public int GetLowerScore()
        {
            return GetLowerBoard().Where(s => s >= 0).Sum();
        }

        /// <summary>
        /// A slot scored 0 still counts as filled, since only -1 means empty.
        /// </summary>
        public int GetScoreCount()
        {
            return GameBoard.Count(s => s != -1);
        }

        /// <summary>
        /// Rolls is not compared, so states that differ only in roll history count as identical.
        /// other must be non-null, because its members are read directly.
        /// </summary>
        public bool AreIdentical(ClientGameState other)
        {
            var identicalBooleans = (
                TurnCount == other.TurnCount &&
                TurnOver == other.TurnOver &&
                LastPlayed == other.LastPlayed &&
                Move == other.Move &&
                GameOver == other.GameOver &&
                NeedsToPlay == other.NeedsToPlay
            );

            var identicalArrays = (
                StructuralComparison.AreEqual(RollDice, other.RollDice) &&
                StructuralComparison.AreEqual(Timestamp, other.Timestamp) &&
                StructuralComparison.AreEqual(CurrentTurn, other.CurrentTurn) &&
                StructuralComparison.AreEqual(GameBoard, other.GameBoard)
            );

            return (identicalBooleans && identicalArrays);
        }
    }
}
