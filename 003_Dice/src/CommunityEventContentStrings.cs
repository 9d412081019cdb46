/// <summary>
/// Holds the file names of the images downloaded for a community event, plus the currency icon
/// names in five sizes. CommunityEventManager keys each downloaded event sprite by the name at the
/// same index in ImageStrings, so the order of this array must match the order in which the sprites
/// arrive.
/// </summary>
public class CommunityEventContentStrings
{
	public static readonly string TopBannerTextImage = "top_banner_text_image.png";

	public static readonly string TopBannerBackgroundImage = "top_banner_background_image.png";

	public static readonly string CommunityEnabledImage = "community_enabled_image.png";

	public static readonly string CommunityDisabledImage = "community_disabled_image.png";

	public static readonly string HeaderBackgroundTitleImage = "header_background_tile.png";

	public static readonly string SectionHeaderBackgroundImage = "section_header_background_image.png";

	public static readonly string EventLobbyIcon = "event_lobby_icon.png";

	public static readonly string FtueImage1 = "ftue_1.png";

	public static readonly string FtueImage2 = "ftue_2.png";

	public static readonly string FtueImage3 = "ftue_3.png";

	public static readonly string CommunityEventBubble = "community_event_bubble.png";

	public static readonly string CommunityEventHollowBubble = "community_event_hollow_bubble.png";

	/// <summary>
	/// Twelve names: a sprite array passed to the event content builder must have at most twelve
	/// entries, because sprite i is stored under entry i.
	/// </summary>
	public static readonly string[] ImageStrings = new string[12]
	{
		TopBannerTextImage, TopBannerBackgroundImage, CommunityEnabledImage, CommunityDisabledImage, HeaderBackgroundTitleImage, SectionHeaderBackgroundImage, EventLobbyIcon, FtueImage1, FtueImage2, FtueImage3,
		CommunityEventBubble, CommunityEventHollowBubble
	};

	public static readonly string CurrencyImageExtraSmall = "flat_icon_xs.png";

	public static readonly string CurrencyImageSmall = "flat_icon_s.png";

	public static readonly string CurrencyImageMedium = "flat_icon_m.png";

	public static readonly string CurrencyImageLarge = "flat_icon_l.png";

	public static readonly string CurrencyImageExtraLarge = "flat_icon_xl.png";

	/// <summary>
	/// Ordered from extra small to extra large, matching the order of the single size constants
	/// above.
	/// </summary>
	public static readonly string[] CurrencyImageStrings = new string[5] { CurrencyImageExtraSmall, CurrencyImageSmall, CurrencyImageMedium, CurrencyImageLarge, CurrencyImageExtraLarge };
}
