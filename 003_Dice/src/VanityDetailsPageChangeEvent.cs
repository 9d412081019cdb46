/*
 * Domain event carrying the current vanity details page and the scrolledPrevious flag.
 */
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;

public class VanityDetailsPageChangeEvent : IDomainEvent
{
	public bool scrolledPrevious;
	public int currentPage;
}
