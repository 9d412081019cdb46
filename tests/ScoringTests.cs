using System;
using System.Linq;
using TorneVik.Dice.Common;
using UnityEngine;
using Xunit;

namespace Dice.Tests
{
    /// <summary>A board that takes its dice from the test; scoring stays the board's own (PlayDice and its judges).</summary>
    public class ScoringBoard : BaseGameBoardViewModel
    {
        public int Score(int[] dice, RollCategory category, bool repeatFiveOfAKind)
        {
            dice.CopyTo(_currentValues, 0);
            // The flag the board's roll sets when five alike come up with the five-of-a-kind slot already scored.
            _hasYahtzeeBonus = repeatFiveOfAKind;
            return PlayDice(category);
        }
    }

    /// <summary>The dice game's scoring rules: the board's PlayDice per category, and the total's upper-section bonus.</summary>
    [Collection("Engine")]
    public class ScoringTests : IDisposable
    {
        // Dice, then the score in each category in RollCategory order:
        //   Ones Twos Threes Fours Fives Sixes 3Kind 4Kind FullHouse SmStraight LgStraight FiveKind Chance
        static readonly int[][] Table =
        {
            new[] { 2, 3, 3, 3, 6 }, new[] { 0, 2, 9, 0, 0, 6, 17, 0, 0, 0, 0, 0, 17 },
            new[] { 2, 5, 2, 5, 5 }, new[] { 0, 4, 0, 0, 15, 0, 19, 0, 25, 0, 0, 0, 19 },
            new[] { 4, 4, 4, 1, 4 }, new[] { 1, 0, 0, 16, 0, 0, 17, 17, 0, 0, 0, 0, 17 },
            new[] { 1, 2, 2, 3, 4 }, new[] { 1, 4, 3, 4, 0, 0, 0, 0, 0, 30, 0, 0, 12 },
            new[] { 6, 1, 3, 4, 5 }, new[] { 1, 0, 3, 4, 5, 6, 0, 0, 0, 30, 0, 0, 19 },
            new[] { 2, 2, 2, 3, 4 }, new[] { 0, 6, 3, 4, 0, 0, 13, 0, 0, 0, 0, 0, 13 },
            new[] { 5, 1, 4, 2, 3 }, new[] { 1, 2, 3, 4, 5, 0, 0, 0, 0, 30, 40, 0, 15 },
            new[] { 2, 3, 4, 5, 6 }, new[] { 0, 2, 3, 4, 5, 6, 0, 0, 0, 30, 40, 0, 20 },
            new[] { 1, 2, 3, 5, 6 }, new[] { 1, 2, 3, 0, 5, 6, 0, 0, 0, 0, 0, 0, 17 },
            new[] { 6, 6, 6, 6, 6 }, new[] { 0, 0, 0, 0, 0, 30, 30, 30, 0, 0, 0, 50, 30 },
        };

        public void Dispose()
        {
            EngineLoop.Reset();
        }

        [Fact]
        public void BoardScoresEachCategoryAndTheRepeatFiveOfAKindBonus()
        {
            EngineLoop.Reset();
            var board = new GameObject("Board").AddComponent<ScoringBoard>();
            // Start builds the category judges first; the managers it looks up next are not registered here, so it
            // stops there (logged by the engine), before any event handler is registered.
            EngineLoop.RunFrame();

            var categories = Enum.GetValues(typeof(RollCategory)).Cast<RollCategory>().ToArray();
            Assert.Equal(13, categories.Length);
            for (int row = 0; row < Table.Length; row += 2)
            {
                int[] dice = Table[row];
                int[] scores = categories.Select(c => board.Score(dice, c, false)).ToArray();
                Assert.True(Table[row + 1].SequenceEqual(scores), string.Join(",", dice) + " scored " + string.Join(",", scores));
                // A repeat five of a kind adds 50 to whichever category it is played in.
                int[] repeat = categories.Select(c => board.Score(dice, c, true)).ToArray();
                Assert.True(Table[row + 1].Select(s => s + 50).SequenceEqual(repeat), string.Join(",", dice) + " with the repeat bonus scored " + string.Join(",", repeat));
            }
        }

        [Theory]
        // Upper slots, then lower slots (-1 unscored), then the total. The bonus is 35 at an upper total of 63 or
        // more; an upper slot holding a repeat bonus (50 or more) counts 50 less towards it.
        [InlineData(new[] { 3, 6, 9, 12, 15, 18 }, new[] { 17, 17, 25, 30, 40, 50, 21 }, 63 + 35 + 200)]
        [InlineData(new[] { 2, 6, 9, 12, 15, 18 }, new[] { 17, 17, 25, 30, 40, 50, 21 }, 62 + 200)]
        [InlineData(new[] { 3, 6, 9, 12, 75, 18 }, new[] { -1, -1, -1, -1, -1, -1, -1 }, 123 + 35)]
        [InlineData(new[] { 50, 6, 9, 12, 15, 18 }, new[] { 0, 0, 0, 0, 0, 0, 0 }, 110)]
        public void TotalAddsTheUpperBonus(int[] upper, int[] lower, int total)
        {
            var state = ClientGameState.Initial();
            state.GameBoard = upper.Concat(lower).ToArray();
            Assert.Equal(total, state.GetScore());
        }
    }
}
