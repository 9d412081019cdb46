/*
 * Parses app versions and orders them, holding each one as exactly three integers, with CompareTo
 * defining the order. Equals, the comparison operators and GetHashCode all agree with CompareTo.
 * The operators go through the static Compare, which places null below every version and treats
 * two nulls as equal.
 */
using System;

namespace TorneVik.Common
{
    /// <summary>
    /// An app version such as "4.26.4", compared part by part: 4.26.4 is newer than 4.9 and
    /// 4.26 equals 4.26.0. Parts missing from the text count as 0.
    /// </summary>
    public class ClientVersion : IComparable<ClientVersion>
    {
        /// <summary>
        /// Always three entries, major, minor and build; CompareTo walks other._parts by this
        /// length, so both arrays must hold three.
        /// </summary>
        private readonly int[] _parts;

        public ClientVersion(int major, int minor, int build = 0)
        {
            _parts = new[] { major, minor, build };
        }

        /// <summary>
        /// Reads the leading digits of each dot-separated part, so "4.26.4-beta" is 4.26.4; text
        /// without digits reads as 0.
        /// </summary>
        public ClientVersion(string version)
        {
            _parts = new int[3];
            var pieces = (version ?? string.Empty).Trim().Split('.');
            for (var i = 0; i < pieces.Length && i < _parts.Length; i++)
            {
                var digits = 0;
                // Counts the leading digits: for the piece "4-beta" it stops at the dash, with
                // digits = 1.
                while (digits < pieces[i].Length && char.IsDigit(pieces[i][digits]))
                {
                    digits++;
                }
                int value;
                // TryParse fails on an empty prefix, as with "beta", and on a run of digits too
                // large for int; both give 0.
                _parts[i] = int.TryParse(pieces[i].Substring(0, digits), out value) ? value : 0;
            }
        }

        public int Major => _parts[0];
        public int Minor => _parts[1];
        public int Build => _parts[2];

        public string VersionString => $"{Major}.{Minor}.{Build}";

        public int CompareTo(ClientVersion other)
        {
            if (ReferenceEquals(other, null))
            {
                // Any version sorts after null.
                return 1;
            }
            for (var i = 0; i < _parts.Length; i++)
            {
                var result = _parts[i].CompareTo(other._parts[i]);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ClientVersion;
            return !ReferenceEquals(other, null) && CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            // Mixes only the three parts, so versions that compare equal also hash alike.
            return (Major * 397 ^ Minor) * 397 ^ Build;
        }

        public override string ToString()
        {
            return VersionString;
        }

        private static int Compare(ClientVersion a, ClientVersion b)
        {
            if (ReferenceEquals(a, null))
            {
                // null == null is true and null sorts below any version, with no method called on
                // null.
                return ReferenceEquals(b, null) ? 0 : -1;
            }
            return a.CompareTo(b);
        }

        public static bool operator ==(ClientVersion a, ClientVersion b) => Compare(a, b) == 0;
        public static bool operator !=(ClientVersion a, ClientVersion b) => Compare(a, b) != 0;
        public static bool operator <(ClientVersion a, ClientVersion b) => Compare(a, b) < 0;
        public static bool operator >(ClientVersion a, ClientVersion b) => Compare(a, b) > 0;
        public static bool operator <=(ClientVersion a, ClientVersion b) => Compare(a, b) <= 0;
        public static bool operator >=(ClientVersion a, ClientVersion b) => Compare(a, b) >= 0;
    }
}
