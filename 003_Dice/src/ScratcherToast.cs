/*
 * Scratcher toast whose only content is the earned amount as prize count.
 */
using TorneVik.Common;

public class ScratcherToast : Toast
{
    public ScratcherToast(int earned)
        : base(ToastType.Scratcher)
    {
        PrizeCount = earned;
    }
}
