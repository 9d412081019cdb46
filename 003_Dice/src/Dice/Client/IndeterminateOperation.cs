/*
 * Plain data holder that pairs display text with an Underway or Complete status.
 */
namespace Dice.Client
{
    public class IndeterminateOperation
    {
        public string Text { get; set; }

        public Status CurrentStatus { get; set; }

        public enum Status
        {
            Underway,
            Complete
        }
    }
}
