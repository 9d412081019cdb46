using System.Collections.Generic;
using System.Linq;

namespace TorneVik.Dice.Common
{
    public static class StructuralComparison
    {
        /// <summary>
        /// True when both are null, or both hold equal elements in the same order.
        /// </summary>
        public static bool AreEqual<T>(T[] first, T[] second)
        {
            if (first == null || second == null)
            {
                return first == null && second == null;
            }
            return first.SequenceEqual(second, EqualityComparer<T>.Default);
        }
    }
}
