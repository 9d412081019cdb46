/// <summary>
/// Holds a frame's name and level as given to the constructor; both stay settable.
/// </summary>
public class VanityFramesMetadata
{
    public VanityFramesMetadata(string name, int level)
    {
        FrameName = name;
        FrameLevel =level;
    }

    public string FrameName
    {
        get;
        set;
    }

    public int FrameLevel
    {
        get;
        set;
    }
}
