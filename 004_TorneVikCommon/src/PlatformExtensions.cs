/*
 * Helpers over Platform: IsDesktop is true only for Windows and Mac, and PrimaryPlatforms is a
 * fixed four-entry list.
 */
namespace TorneVik.Common
{
	public static class PlatformExtensions
	{
		public static bool IsDesktop(this Platform platform)
		{
			return platform == Platform.Windows || platform == Platform.Mac;
		}

		public static Platform[] PrimaryPlatforms = new Platform[] {
			Platform.All,
			Platform.iOS,
			Platform.Android,
			Platform.Facebook
		};
	}
}
