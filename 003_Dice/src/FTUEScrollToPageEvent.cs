/*
 * Domain event whose only payload is a public int field assigned by the raiser.
 */
using TorneVik.Common;

public class FTUEScrollToPageEvent : IDomainEvent
{
	public int pageScrolledTo;

	public FTUEScrollToPageEvent()
	{
	}
}
