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

        /// <summary>
        /// The number of items, 0 for null.
        /// </summary>
        public static int NullSafeCount<T>(this IEnumerable<T> enumerable)
        {
            return enumerable == null ? 0 : enumerable.Count();
        }
    }
}
