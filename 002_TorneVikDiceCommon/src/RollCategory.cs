/*
 * Thirteen scoring categories, numbered 0 to 12 in declaration order: the six face totals first,
 * then the combinations and Chance.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract()]
    public enum RollCategory
    {
        Ones,
        Twos,
        Threes,
        Fours,
        Fives,
        Sixes,
        ThreeOfAKind,
        FourOfAKind,
        FullHouse,
        SmallStraight,
        LargeStraight,
        Yahtzee,
        Chance
    }
}
