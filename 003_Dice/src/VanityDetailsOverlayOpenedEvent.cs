/*
 * Domain event carrying the page a vanity details overlay opened on.
 */
using TorneVik.Common;

public class VanityDetailsOverlayOpenedEvent : IDomainEvent
{
	public int pageOpened;
}
