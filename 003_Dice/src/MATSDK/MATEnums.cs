/*
 * Explicitly numbered enums for ad gender and banner position; both start at 0.
 */
namespace MATSDK {
	public enum MATAdGender {
		UNKNOWN = 0,
		MALE = 1,
		FEMALE = 2,
	}
}
namespace MATSDK {

	public enum MATBannerPosition {
		BOTTOM_CENTER = 0,
		TOP_CENTER = 1,
	}
}
