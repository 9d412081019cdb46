/*
 * Sequence helpers that treat a null sequence as empty, plus MaxBy, which picks the element with
 * the largest mapped key, and an index lookup with a default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ListExtensions
{
    public static IEnumerable<T> NullSafeEnumerable<T>(this IEnumerable<T> values)
    {
        return values ?? Enumerable.Empty<T>();
    }
    
    /// <summary>
    /// Enumerates the whole sequence to count it, so NullSafeEmpty and NullSafeAny also walk every
    /// element.
    /// </summary>
    public static int NullSafeCount<T>(this IEnumerable<T> values)
    {
        return values != null ? Enumerable.Count(values) : 0;
    }
    
    public static bool NullSafeEmpty<T>(this IEnumerable<T> values)
    {
        return values.NullSafeCount() == 0;
    }
    
    public static bool NullSafeAny<T>(this IEnumerable<T> values)
    {
        return !values.NullSafeEmpty();
    }

    /// <summary>
    /// Walks the sequence once; only a strictly greater key replaces the current pick, so ties keep
    /// the first, e.g. keys 3, 5, 5 return the first item keyed 5.
    /// </summary>
    public static T MaxBy<T, V>(this IEnumerable<T> values, Func<T, V> mapFunc, bool defaultIfEmpty = false) where V : IComparable
    {
        using (var enumerator = values.GetEnumerator())
        {
            if (!enumerator.MoveNext())
            {
                // An empty sequence throws unless defaultIfEmpty is set, in which case default(T)
                // comes back, null for reference types.
                if (defaultIfEmpty)
                {
                    return default(T);
                }

                throw new InvalidOperationException("MaxBy has encountered an empty Enumerable. Please use the defaultIfEmpty parameter if you want support for this.");
            }
            
            var maxValue = enumerator.Current;
            var maxNumber = mapFunc.Invoke(maxValue);

            while (enumerator.MoveNext())
            {
                var num = mapFunc.Invoke(enumerator.Current);
                if (num.CompareTo(maxNumber) > 0)
                {
                    maxValue = enumerator.Current;
                    maxNumber = num;
                }
            }
            
            return maxValue;
        }
    }

    /// <summary>
    /// The item at index, or defaultValue when the list is null or has no such index.
    /// </summary>
    public static T Get<T>(this IList<T> values, int index, T defaultValue)
    {
        return values != null && index >= 0 && index < values.Count ? values[index] : defaultValue;
    }
}
