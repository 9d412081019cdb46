/*
 * Returns the sprite string for a user's presence status, or an empty string when the "presence"
 * feature is off or no presence is set.
 */
using TorneVik.Common;
using TorneVik.Client.Services;
using TorneVik.Dice.Common;

public static class UserInfoExtensions
{
    public static string GetPresenceString(this UserInfo dto)
    {
        return (!Singleton<FeatureService>.Instance.HasFeature("presence") || dto.Presence == null) ?
                string.Empty :
                CommodityStringHelper.GetPresenceSprite(dto.Presence.Status);
    }
}
