/*
 * Scripts the dice and scores of the tutorial opponent, Player2, with one shared System.Random.
 * Each Generate method compares Player2's lead over Player1 with OpponentScoreLead and picks a
 * category and dice. Most then shuffle the dice and store them with their computed score as
 * Player2.LastRoll. GenerateLastTurn also sets Player1's RolledDice. ScoreCalculator sends scoring
 * to per-category scorers and adds 50 for five equal dice. RollDiceWithoutYahtzee produces 15 dice
 * in which no face appears more than four times.
 */
using System;
using Dice.Client;
using Dice.Client.Modules.Game;
using UnityEngine;
using TorneVik.Dice.Common;
using Action = System.Action;

public class TutorialRoll : MonoBehaviour
{
    /// <summary>
    /// Every generator measures Player2's score minus Player1's against this lead of 35.
    /// </summary>
    public static readonly int OpponentScoreLead = 35;
    private static System.Random _generator = new System.Random();
    /// <summary>
    /// Static scratch state: each ScoreCalculator call overwrites it and reads it back within that
    /// same call.
    /// </summary>
    private static bool _yahtzeeBonus = false;

    public static Game GenerateRandomLastRoll(Game game)
    {
        RollCategory[] categories = new[] {RollCategory.Twos, RollCategory.Threes, RollCategory.Fours, RollCategory.Fives, RollCategory.Chance};
        RollCategory category;
        // Retries random picks until it hits a category open on Player2's board (entry below 0).
        // At least one of these five must still be open.
        do
        {
            category = categories[_generator.Next(categories.Length)];
        } while (game.Player2.State.GameBoard[(int)category] >= 0);

        int scoreDifference = game.Player2.Score - game.Player1.Score;
        int[] dice = new int[5];
        if (category == RollCategory.Chance)
        {
            for (int i = 0; i < 5; i++)
            {
                dice[i] = _generator.Next(6) + 1;
            }
        }
        else if (scoreDifference >= OpponentScoreLead)
        {
            // Player2 already leads by 35 or more, so fixed dice are used, with at most one die
            // per face. Twos scores 2, Threes 3, Fours 0 and Fives 5.
            dice = new[] { 1, 2, 3, 5, 6 };
        }
        else
        {
            // Three dice show the face (int)category + 1, the same mapping ScoreTop uses, and two
            // show other faces. The category then scores three times that face, for example 12 for
            // face 4.
            for (int i = 0; i < 5; i++)
            {
                int desiredDieFace = (int)category + 1;
                if (i < 3)
                {
                    dice[i] = desiredDieFace;
                }
                else
                {
                    int die;
                    do
                    {
                        die = _generator.Next(6) + 1;
                    } while (die == desiredDieFace);
                    dice[i] = die;
                }
            }
        }
        // Shuffling changes only the order, not the score.
        ShuffleDice(dice);

        game.Player2.LastRoll = new LastRollDto
        {
            Category = category,
            Points = ScoreCalculator(category, dice, true),
            Dice = dice
        };

        return game;
    }

    public static Game GenerateAntePenultimateLastRoll(Game game)
    {
        RollCategory category = RollCategory.FourOfAKind;
        int scoreDifference = game.Player2.Score - game.Player1.Score;
        int[] dice = new int[5];

        // For example, a lead of 15 gives a need of 20, and a Player2 deficit of 5 gives a need of
        // 40.
        int whatWeNeed = TutorialRoll.OpponentScoreLead - scoreDifference; //What we need for victory

        // A need of 25 or more means a lead of 10 or less. GenerateHighScoreDice fills dice in
        // place and may switch the category to Ones.
        if (whatWeNeed >= OpponentScoreLead - 10)
        {
            RollCategory? newCategory = GenerateHighScoreDice(game, whatWeNeed, dice);
            if (newCategory.HasValue)
                category = newCategory.Value;
        }
        else if (whatWeNeed > 5)
        {
            //Lots of points needed
            int dierolled = Math.Max(Math.Min((TutorialRoll.OpponentScoreLead - scoreDifference) / 8, 6), 1);
            // The top face is clamped to 1..6 from need/8. A need of 20 gives 2, so the die is 1
            // or 2. Four copies plus one different die make a four of a kind scored as the sum;
            // for example 2,2,2,2,5 scores 13.
            int die = _generator.Next(dierolled) + 1;
            dice = new int[5];

            for (int i = 0; i < 5; i++)
            {
                if (i < 4)
                {
                    dice[i] = die;
                }
                else
                {
                    int otherDie;
                    do
                    {
                        otherDie = _generator.Next(6) + 1;
                    } while (otherDie == die);
                    dice[i] = otherDie;
                }
            }
        }
        else
        {
            // A need of 5 or less uses dice with no three alike, so FourOfAKind scores 0.
            dice = new[] { 1, 3, 4, 1, 6 };
        }
        ShuffleDice(dice);

        game.Player2.LastRoll = new LastRollDto
        {
            Category = category,
            Points = ScoreCalculator(category, dice, true),
            Dice = dice
        };

        return game;
    }

    public static Game GeneratePenultimateLastRoll(Game game)
    {
        RollCategory category = RollCategory.ThreeOfAKind;
        int scoreDifference = game.Player2.Score - game.Player1.Score;
        int[] dice = new int[5];

        int whatWeNeed = TutorialRoll.OpponentScoreLead - scoreDifference; //What we need for victory

        // Same split as the four-of-a-kind generator: a need of 25 or more goes to
        // GenerateHighScoreDice.
        if (whatWeNeed >= OpponentScoreLead - 10)
        {
            RollCategory? newCategory = GenerateHighScoreDice(game, whatWeNeed, dice);
            if (newCategory.HasValue)
                category = newCategory.Value;
        }
        else if (whatWeNeed > 5)
        {
            //Lots of points needed
            int dieCount = Math.Min((whatWeNeed + 2) / 5, 6);
            // Builds three dice of value dieCount plus two dice that split the rest, so the five
            // sum to the need. With a need of 20: dieCount is 4, remainder is 8, secondDie is 3
            // and the last die is 5, giving 4,4,3,5,4, which scores 20 as ThreeOfAKind.
            int remainder = whatWeNeed - (dieCount * 3);
            int secondDie = Math.Max((remainder - 1) / 2, 1);
            dice = new[] { dieCount, dieCount, secondDie, remainder - secondDie, dieCount };
        }
        else
        {
            // Only two dice match, so ThreeOfAKind scores 0.
            dice = new[] { 1, 3, 4, 1, 6 };
        }
        ShuffleDice(dice);

        game.Player2.LastRoll = new LastRollDto
        {
            Category = category,
            Points = ScoreCalculator(category, dice, true),
            Dice = dice
        };

        return game;
    }

    public static Game GenerateLastTurn(Game game)
    {
        // FourOfAKind if it is open, else ThreeOfAKind if that is open, else Ones. These dice
        // score 0 in all three.
        RollCategory category = game.Player2.State.GameBoard[(int)RollCategory.FourOfAKind] == -1 ? RollCategory.FourOfAKind : game.Player2.State.GameBoard[(int)RollCategory.ThreeOfAKind] == -1 ? RollCategory.ThreeOfAKind : RollCategory.Ones;

        int[] dice = {6, 6, 5, 2, 5};
        // Index of Player1's first open slot. Below 6, most of the 12 rolled dice show that index
        // plus 1.
        var lastMove = GetLastMovePlayer1(game);
        if (lastMove < 6)
        {
            // Positions 3, 4, 5 and 7 get a different face and the rest get lastMove + 1. For
            // example, open slot 2 puts 3s at positions 0, 1, 2, 6 and 8 to 11.
            int[] dice1New = new int[12];
            for (int i = 0; i < 12; i++)
            {
                if (i != 3 && i != 4 && i != 5 && i != 7)
                {
                    dice1New[i] = lastMove + 1;
                }
                else
                {
                    dice1New[i] = GenerateDifferentDieThan(lastMove);
                }
            }
            game.Player1.RolledDice = dice1New;
        }
        else
        {
            // Fixed sequence used when Player1's first open slot is 6 or above.
            game.Player1.RolledDice = new[] {6, 6, 6, 3, 1, 4, 6, 5, 6, 6, 6, 6};
        }
        game.Player2.LastRoll = new LastRollDto
        {
            Category = category,
            Points = ScoreCalculator(category, dice, true),
            Dice = dice
        };

        return game;
    }

    /// <summary>
    /// Fills the caller's dice array in place. Returns Ones only when it picks the Ones layout;
    /// otherwise it returns null and the caller keeps its own category. Callers pass a need of 25
    /// or more.
    /// </summary>
    private static RollCategory? GenerateHighScoreDice(Game game, int whatWeNeed, int[] dice)
    {
        RollCategory? category = null;
        // With a need of 45 or more, or with Player2's Ones slot already filled, the die is (need
        // − 45)/5 clamped to 1..6. Five equal dice then earn the 50-point bonus in
        // ScoreCalculator. A need of 50 gives five 1s, which scores 55 as FourOfAKind.
        if (whatWeNeed >= OpponentScoreLead + 10 || game.Player2.State.GameBoard[(int)RollCategory.Ones] != -1)
        {
            whatWeNeed -= OpponentScoreLead + 10;
            int die = whatWeNeed / 5;
            die = Math.Max(Math.Min(die, 6), 1);
            for (int i = 0; i < 5; i++)
            {
                dice[i] = die;
            }
        }
        else if (whatWeNeed >= OpponentScoreLead - 10)
        {
            // Needs from 25 to 44 with Ones still open use a Ones layout scoring 3.
            category = RollCategory.Ones;
            dice[0] = 1; dice[1] = 3; dice[2] = 1; dice[3] = 1; dice[4] = 6;
        }
        return category;
    }

    /// <summary>
    /// Scans the 13 board slots for the first open one (-1). Returns 0 both when slot 0 is open and
    /// when none is open.
    /// </summary>
    private static int GetLastMovePlayer1(Game game)
    {
        int lastMove = 0;
        for (int i = 0; i < 13; i++)
        {
            if (game.Player1.State.GameBoard[i] == -1)
            {
                lastMove = i;
                break;
            }
        }
        return lastMove;
    }
    /// <summary>
    /// Generates a die face between 1 and 6 that is different than die + 1.
    /// </summary>
    /// <param name="die">Zero-based face to exclude from generation</param>
    private static int GenerateDifferentDieThan(int die)
    {
        int newDie;
        do
        {
            newDie = _generator.Next(6);
        } while (newDie == die);
        return newDie + 1;
    }

    /// <summary>
    /// Swaps each position with a random position, possibly itself, in place.
    /// </summary>
    private static void ShuffleDice(int[] dice)
    {
        for (int i = 0; i < dice.Length; i++)
        {
            int replaced = _generator.Next(dice.Length);
            int toChange = dice[replaced];
            dice[replaced] = dice[i];
            dice[i] = toChange;
        }
    }

    /// <summary>
    /// Rejects any face already drawn four times. Six faces times four allows 24 dice, so all 15
    /// can be filled, and no five of them can all match.
    /// </summary>
    public static int[] RollDiceWithoutYahtzee()
    {
        int[] arr = new int[15];
        int[] diceCount = new int[6];
        for (int i = 0; i < 15; i++)
        {
            do
            {
                arr[i] = _generator.Next(6) + 1;
            } while (diceCount[arr[i] - 1] >= 4);

            diceCount[arr[i] - 1]++;
        }
        ShuffleDice(arr);

        return arr;
    }

    /// <summary>
    /// The third argument plays no part in the result. The 50-point bonus applies on top of any
    /// category whenever all five dice match. For example, five 3s score 65 as Threes and 100 as
    /// Yahtzee.
    /// </summary>
    private static int ScoreCalculator(RollCategory type, int[] dice, bool fiveOfAKindPlayed)
    {
        int returnScore = 0;
        _yahtzeeBonus = ScoreFiveOfAKind(dice) == 50;
        switch (type)
        {
            case RollCategory.Ones:
            case RollCategory.Twos:
            case RollCategory.Threes:
            case RollCategory.Fours:
            case RollCategory.Fives:
            case RollCategory.Sixes:
                returnScore = ScoreTop(dice, (int)type + 1);
                break;

            case RollCategory.ThreeOfAKind:
                returnScore = ScoreThreeOfAKind(dice);
                break;

            case RollCategory.FourOfAKind:
                returnScore = ScoreFourOfAKind(dice);
                break;

            case RollCategory.Yahtzee:
                returnScore = ScoreFiveOfAKind(dice);
                break;

            case RollCategory.FullHouse:
                returnScore = ScoreFullHouse(dice);
                break;

            case RollCategory.SmallStraight:
                returnScore = ScoreSmallStraight(dice);
                break;

            case RollCategory.LargeStraight:
                returnScore = ScoreLargeStraight(dice);
                break;

            case RollCategory.Chance:
                returnScore = ScoreChance(dice);
                break;

        }
        // The three-of-a-kind, four-of-a-kind, full-house and straight scorers sort the passed
        // array in place, and the generators store that same array as Dice.
        if (_yahtzeeBonus)
        {
            returnScore += 50;
        }
        return returnScore;
    }

    /// <summary>
    /// Sums the dice equal to number; for example, 2,2,5,2,1 with number 2 gives 6.
    /// </summary>
    private static int ScoreTop(int[] dice, int number)
    {
        int returnScore = 0;
        foreach (int die in dice)
        {
            if (die == number)
                returnScore += die;
        }
        return returnScore;
    }

    /// <summary>
    /// After sorting, any three adjacent equal dice score the total of all five.
    /// </summary>
    private static int ScoreThreeOfAKind(int[] dice)
    {
        int returnScore = 0, total = 0;

        foreach (int die in dice)
        {
            total += die;
        }
        System.Array.Sort(dice);

        if (dice[0] == dice[1] && dice[1] == dice[2])
        {
            returnScore = total;
        }
        else if (dice[1] == dice[2] && dice[2] == dice[3])
        {
            returnScore = total;
        }
        else if (dice[2] == dice[3] && dice[3] == dice[4])
        {
            returnScore = total;
        }
        return returnScore;
    }

    private static int ScoreFourOfAKind(int[] dice)
    {
        int returnScore = 0, total = 0;

        foreach (int die in dice)
        {
            total += die;
        }
        System.Array.Sort(dice);

        if (dice[0] == dice[1] && dice[1] == dice[2] && dice[2] == dice[3])
        {
            returnScore = total;
        }
        else if (dice[1] == dice[2] && dice[2] == dice[3] && dice[3] == dice[4])
        {
            returnScore = total;
        }
        return returnScore;
    }

    private static int ScoreFiveOfAKind(int[] dice)
    {
        int returnScore = 0;
        if (dice[0] == dice[1] && dice[1] == dice[2] && dice[2] == dice[3] && dice[3] == dice[4])
        {
            returnScore = 50;
        }
        return returnScore;
    }

    /// <summary>
    /// Sorted, either a pair then a triple or a triple then a pair scores 25. The dice[0] !=
    /// dice[3] check stops five alike from counting.
    /// </summary>
    private static int ScoreFullHouse(int[] dice)
    {
        int returnScore = 0;
        System.Array.Sort(dice);
        if (dice[0] == dice[1] && dice[2] == dice[3] && dice[3] == dice[4] && dice[0] != dice[3])
        {
            returnScore = 25;
        }
        else if (dice[0] == dice[1] && dice[1] == dice[2] && dice[3] == dice[4] && dice[0] != dice[3])
        {
            returnScore = 25;
        }
        return returnScore;
    }

    /// <summary>
    /// Moves duplicates to the end so four distinct values can sit side by side. Sorted 1,2,2,3,4
    /// becomes 1,2,3,4,2, and positions 0–3 run in sequence for 30.
    /// </summary>
    private static int ScoreSmallStraight(int[] dice)
    {
        int returnScore = 0;
        System.Array.Sort(dice);

        for (int i = 0; i < 4; i++)
        {
            int number = 0;
            if (dice[i] == dice[i + 1])
            {
                number = dice[i];
                for (int j = i; j < 4; j++)
                {
                    dice[j] = dice[j + 1];
                }
                dice[4] = number;
            }
        }

        if (dice[0] + 1 == dice[1] && dice[1] + 1 == dice[2] && dice[2] + 1 == dice[3])
        {
            returnScore = 30;
        }
        else if (dice[1] + 1 == dice[2] && dice[2] + 1 == dice[3] && dice[3] + 1 == dice[4])
        {
            returnScore = 30;
        }
        return returnScore;
    }

    /// <summary>
    /// All five dice must be consecutive once sorted; 2,3,4,5,6 scores 40.
    /// </summary>
    private static int ScoreLargeStraight(int[] dice)
    {
        int returnScore = 0;
        System.Array.Sort(dice);
        if (dice[0] + 1 == dice[1] && dice[1] + 1 == dice[2] && dice[2] + 1 == dice[3] && dice[3] + 1 == dice[4])
        {
            returnScore = 40;
        }
        return returnScore;
    }

    /// <summary>
    /// Plain sum of all dice, with no pattern required.
    /// </summary>
    private static int ScoreChance(int[] dice)
    {
        int returnScore = 0;
        foreach (int die in dice)
        {
            returnScore += die;
        }

        return returnScore;
    }
}
