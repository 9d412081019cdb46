/*
 * Const string keys for storefront data: a featured-item display flag and a price point entry.
 */
namespace StorefrontConstants {
	using System;

	public static class DisplayDetails {
		public const String IsFeaturedItem = "IsFeaturedItem";
	}
}
namespace StorefrontConstants {
	using System;

	public static class PricePoint {
		public const String DiamondDiceKey = "DiamondDice";
	}
}
