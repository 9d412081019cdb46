/*
 * Settable position in a tower, as a tier index and a challenge index.
 */
namespace TorneVik.Dice.Common
{
    public interface ITowerPosition
    {
        int TierIndex { get; set; }
        int MasterChallengeIndex { get; set; }
    }
}
