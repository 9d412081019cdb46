/*
 * Defines a toast of type Safe that sets no content of its own.
 */
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class SafeToast : Toast
{
    public SafeToast() : base(ToastType.Safe)
    {
    }
}
