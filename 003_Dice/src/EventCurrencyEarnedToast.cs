/*
 * Builds a toast for won event currency: the title is the event name followed by the localized
 * phrase, and the name shows the prize quantity and then its commodity sprite.
 */
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class EventCurrencyEarnedToast : Toast
{
    public EventCurrencyEarnedToast(CommunityEventModel cEvent, RewardModel prize)
        : base(ToastType.EventCurrencyEarned)
    {
        Title = cEvent.Name + LocalizationManager.GetString("EventCurrencyEarnedToastTitle", "you won ",
				"Title shown when event currency is won");
			Name = string.Format ("{0} {1}", prize.Quantity, CommodityStringHelper.GetSprite (prize.CommodityKey));
    }
}
