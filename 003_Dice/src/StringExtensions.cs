using System.Text;

public static class StringExtensions
{
	/// <summary>
	/// Replaces each "~" in turn with the next argument: "~ of ~".LeanFormat(3, 10) gives "3 of 10".
	/// A "~" past the last argument stays as it is.
	/// </summary>
	public static string LeanFormat(this string format, params object[] args)
	{
		if (format == null) {
			return null;
		}
		var result = new StringBuilder(format.Length);
		var argIndex = 0;
		foreach (var c in format) {
			if (c == '~' && args != null && argIndex < args.Length) {
				result.Append(args[argIndex++]);
			} else {
				result.Append(c);
			}
		}
		return result.ToString();
	}

	public static string Fmt(this string format, params object[] args)
	{
		return string.Format(format, args);
	}
}
