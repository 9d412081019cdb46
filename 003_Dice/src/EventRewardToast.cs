/*
 * Builds a community-event reward toast. Its title is the event name plus a localized suffix, and
 * its name shows the prize quantity and sprite.
 */
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class EventRewardToast : Toast
{
    public EventRewardToast(CommunityEventModel cEvent, RewardModel prize)
        : base(ToastType.EventReward)
    {
        Title = cEvent.Name + LocalizationManager.GetString("EventRewardToastTitle", " Prize",
				"Title shown when event reward is won");
			// The localized prefix is joined before formatting, so {0} takes the player's event
			// currency and {1} the event's commodity sprite.
			Description = string.Format (LocalizationManager.GetString ("EventRewardCollectToastMessage",
				"You collected ", "The message that follows collecting a community event reward.") + "{0} {1}", cEvent.PlayerEventCurrency, CommodityStringHelper.GetSprite(cEvent.CommodityKey));
            Name = string.Format("{0} {1}", prize.Quantity, CommodityStringHelper.GetSprite(prize.CommodityKey));
    }

    public string DynamicTitle { get; set; }
}
