/*
 * Maps a buddy's presence status to a sprite string, or returns empty when the "presence" feature
 * is off or presence is null.
 */
using TorneVik.Client.Services;
using TorneVik.Common;

public static class BuddyListItemExtensions
{
    public static string GetPresenceString(this BuddyListItem dto)
	{
		return Singleton<FeatureService>.Instance.HasFeature("presence") && dto.Presence != null
			? CommodityStringHelper.GetPresenceSprite(dto.Presence.Status)
			: string.Empty;
	}
}
