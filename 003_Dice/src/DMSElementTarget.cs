/// <summary>
/// Names the tier and master that an element event is aimed at, and the progress state to play on
/// that element.
/// </summary>
public class DMSElementTarget
{
    public enum State
    {
        NotYetReached,
        Reached,
        Completed,
        AlreadyReached,
        AlreadyCompleted,
        Lost
    }

    public DMSElementTarget()
    {

    }

    public int TargetTierIndex { get; set; }

    public int TargetMasterIndex { get; set; }

    public State CurrentState { get; set; }
}
