/*
 * Returns the sprite string for a suggested user's presence status. It returns an empty string
 * when the presence feature is off, presence data is missing or presence is disabled in config.
 */
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public static class SuggestedUserExtensions
{
    public static string GetPresenceString(this SuggestedUser dto)
    {
        return !Singleton<FeatureService>.Instance.HasFeature("presence") || dto.Presence == null ||
               !Dice.Client.AppConfig.IsPresenceEnabled
            ? string.Empty
            : CommodityStringHelper.GetPresenceSprite(dto.Presence.Status);
    }
}
