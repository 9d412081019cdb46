using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace TorneVik.Common
{
    public static class StringExtensions
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// Lower-case hex SHA-1 of the UTF-8 bytes of value.
        /// </summary>
        public static string Sha1(this string value)
        {
            using (var sha1 = SHA1.Create())
            {
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(value));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// One @, no spaces, and a dot in the domain part: "a@b.co" passes, "a@b" does not.
        /// </summary>
        public static bool IsValidEmailAddress(this string value)
        {
            return value != null && EmailPattern.IsMatch(value);
        }
    }
}
