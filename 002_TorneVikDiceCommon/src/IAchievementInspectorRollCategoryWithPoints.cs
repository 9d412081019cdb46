/*
 * Pairs a roll category with a point value and an array of dice.
 */
namespace TorneVik.Dice.Common
{
    public interface IAchievementInspectorRollCategoryWithPoints
    {
        RollCategory Category { get; set; }
        int Points { get; set; }
        int[] Dice { get; set; }
    }
}
