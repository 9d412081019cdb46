using TorneVik.Common;
using TorneVik.Dice.Common;

/// <summary>
/// Event fired when scrolling to a tagged element has finished
/// </summary>
public class ScrollToMeFinishedEvent : IDomainEvent
{
	/// <summary>
	/// Tag that identifies which tagged element finished scrolling.
	/// </summary>
	public string eventTriggerTag;
}
