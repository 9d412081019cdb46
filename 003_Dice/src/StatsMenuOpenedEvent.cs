/*
 * Domain event carrying the page a stats menu opens on.
 */
using TorneVik.Common;

public class StatsMenuOpenedEvent : IDomainEvent {
	public int openingPage;
}
