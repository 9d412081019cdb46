/*
 * Appends bytes as uppercase hex pairs separated by dashes into the caller's StringBuilder.
 */
using System.Text;

namespace TorneVik.Common
{
	public static class LeanBitConverter
	{
		public static void ToString (byte[] value, int startIndex, int length, StringBuilder destination)
		{
			// A zero or negative length appends nothing.
			if (length > 0) {
				var endIndex = startIndex + length;
				for (var i = startIndex; i < endIndex; ++i) {
					var b = value [i];
					var hexDigit = b >> 4;
					// Nibbles 10 to 15 map to 'A' to 'F'.
					destination.Append ((char)(hexDigit >= 10 ? hexDigit - 10 + 'A' : hexDigit + '0'));
					hexDigit = b & 0xF;
					destination.Append ((char)(hexDigit >= 10 ? hexDigit - 10 + 'A' : hexDigit + '0'));
					// No dash follows the last byte: bytes 0x0A and 0xFF give "0A-FF".
					if (i < endIndex - 1) {
						destination.Append ('-');
					}
				}
			}
		}
	}
}
