/*
 * Builds a rank-up toast for passing buddies, with a localized name and a description formatted
 * with the count passed in.
 */
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class PassedBuddyToast : Toast
{
    public PassedBuddyToast(int passedBuddies)
        : base(ToastType.PassedBuddy)
    {
        Name = LocalizationManager.GetString("WeeklyChallengePassedBuddyToastName", "Rank up", 
                         "This toast is shown when a user passes a buddy.");
        var desc = LocalizationManager.GetString("WeeklyChallengePassedBuddyToastDescription", 
                                                 "You passed {0} buddies!  Keep going!", 
                                                 "This toast is shown when a user passes a buddy.");
        // The localized string must keep its {0} placeholder. For passedBuddies 3, the default
        // reads "You passed 3 buddies!  Keep going!".
        Description = string.Format(desc, passedBuddies);
    }
}
