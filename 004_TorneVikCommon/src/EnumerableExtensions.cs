/*
 * Null-tolerant emptiness check for any sequence; Any() reads at most one element.
 */
using System.Collections.Generic;
using System.Linq;

namespace TorneVik.Common
{
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
        {
            return enumerable == null || !enumerable.Any();
        }
    }
}
