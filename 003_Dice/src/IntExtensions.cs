/// <summary>
/// Abbreviates values of 1000 or more with K, e.g. 1500 as 1.5K.
/// </summary>
public static class IntExtensions
{
	public static string ThousandsFormattedString(this int i)
	{
		if (i >= 1000) {
			return string.Format("{0}{1}", i / 1000f, "K");
		} else {
			return i.ToString("n0");
		}
	}
}
