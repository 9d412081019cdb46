using Dice.Client.Modules.UI;

/// <summary>
/// This type exists solely for passing to other View Models.  Do not trigger or handle this event.
/// </summary>
public class AlertForVMEvent : AlertEvent
{

}
