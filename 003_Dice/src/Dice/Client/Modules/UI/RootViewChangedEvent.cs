using RentaFen;
using TorneVik.Common;

namespace Dice.Client.Modules.UI
{
    /// <summary>
    /// An event drawn whenever a restack changes the very top of the root view stack
    /// </summary>
    public class RootViewChangedEvent : IDomainEvent
    {
        /// <summary>
        /// the depth now at the top after the restack/removal
        /// </summary>
        public int NewDepth { get; set; }

        /// <summary>
        /// the viewmodel now at the top of the stack
        /// </summary>
        public ViewModel NewView { get; set; }
    }
}
