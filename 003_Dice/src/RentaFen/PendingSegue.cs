/*
 * Holds a segue together with the view it should move to; both can be reassigned.
 */
namespace RentaFen
{
    public class PendingSegue
    {
        public PendingSegue(Segue segue, ViewModel to)
        {
            Segue = segue;
            To = to;
        }

        public Segue Segue { get; set; }

        public ViewModel To { get; set; }
    }
}
