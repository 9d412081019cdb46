/*
 * Domain event carrying the page a stats header was scrolled to.
 */
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;

public class StatsHeaderScrollChangeEvent : IDomainEvent {
    public int pageScrolledTo;
}
