/*
 * Static extension helpers for type conversion, dictionary lookups, collection reshaping, random
 * and weighted selection, string joining, argument guards and property copying. Conversions go
 * through TypeUtility.ChangeType. JSON output and randomness resolve an IJsonSerializer or IRandom
 * from CommonServiceFactory on each call, so that factory must be set up before those helpers run.
 * The weighted pickers end in a single overload that takes an explicit Random; every other
 * overload builds (item, weight) tuples and forwards to it. The class holds no mutable state; the
 * only field is a shared empty argument array used by reflection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace TorneVik.Common
{
    public static class ObjectExtensions
    {
        // Keep an empty array of args around to use for GetValue.
        private static readonly object[] emptyArgs = new object[0];

        /// <summary>
        /// Casts the result of TypeUtility.ChangeType to T, so whatever that conversion returns
        /// must be castable to T or the cast throws.
        /// </summary>
        public static T Coerce<T>(this Object x)
        {
            return (T)TypeUtility.ChangeType(x, typeof(T));
        }

        /// <summary>
        /// A missing key yields default(T) without calling the converter; a present value is
        /// converted from string to T.
        /// </summary>
        public static T Get<T>(this IDictionary<string, string> dict, string key) 
        {
            string objectValue;
            if (dict.TryGetValue(key, out objectValue)) 
            {
                return (T)TypeUtility.ChangeType(objectValue, typeof(T));
            }

            return default(T);
        }

        /// <summary>
        /// Same lookup as the string overload, but for values that are already objects.
        /// </summary>
        public static T Get<T>(this IDictionary<string, object> dict, string key)
        {
            object objectValue;
            if (dict.TryGetValue(key, out objectValue))
            {
                return (T)TypeUtility.ChangeType(objectValue, typeof(T));
            }

            return default(T);
        }


        /// <summary>
        /// Null input returns null before any serializer is resolved, so a null never needs a
        /// registered IJsonSerializer.
        /// </summary>
        public static string ToJson(this object data)
        {
            if (data == null) 
            {
                return null;
            }
            var srlzr = CommonServiceFactory.GetService<IJsonSerializer>();

            return srlzr.SerializeToString(data);
        }

        /// <summary>
        /// A null reference is replaced by a freshly constructed T; the caller's variable is not
        /// changed, so the result must be used.
        /// </summary>
        public static T NotNull<T>(this T thing) where T : class, new()
        {
            var copy = thing;

            if (thing == null)
            {
                copy = new T();
            }
            return copy;
        }

        /// <summary>
        /// Returns the alternative when index is at or past the end, e.g. index 3 on a 3-element
        /// array.
        /// </summary>
        public static T Get<T>(this T[] array, int index, T alternative) 
        {
            if (array.Length > index)
            {
                return array[index];
            }
            return alternative;
        }

        /// <summary>
        /// Wraps a struct value in a nullable so a missing key can be told apart from a stored
        /// default value such as 0.
        /// </summary>
        public static T? GetOrNull<T, TKey>(this IDictionary<TKey, T> dict, TKey key) where T : struct
        {
            T value;

            if (dict.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }

        public static T Get<T, TKey>(this IDictionary<TKey, T> dict, TKey key, T alternative)
        {
            T value;

            if (dict.TryGetValue(key, out value))
            {
                return value;
            }

            return alternative;
        }

        /// <summary>
        /// The creator runs only on a miss, and its result is stored under the key before it is
        /// returned, so later calls get the same value.
        /// </summary>
        public static T GetOrAdd<T,TKey>(this IDictionary<TKey, T> dict, TKey key, Func<TKey, T> creator)
        {
            T value;

            if (dict.TryGetValue(key, out value))
            {
                return value;
            }

            var product = creator(key);

            dict[key] = product;
            return product;
        }

        /// <summary>
        /// An existing value is replaced by updateFunc(value) and the stored value is read back; a
        /// missing key stores initialValue as it is, without passing it through updateFunc.
        /// </summary>
        public static T AddOrUpdate<T, TKey>(this IDictionary<TKey, T> dict, TKey key, Func<T, T> updateFunc, T initialValue)
        {
            T value;

            if (dict.TryGetValue(key, out value))
            {
                dict[key] = updateFunc(value);
                return dict[key];
            }

            dict[key] = initialValue;
            return initialValue;
        }

        /// <summary>
        /// Enumerable.ToDictionary throws ArgumentException on a duplicate key.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> items)
        {
            return items.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Values become keys, so two entries that share a value make this throw ArgumentException.
        /// </summary>
        public static Dictionary<TValue, TKey> Invert<TKey, TValue>(this IDictionary<TKey, TValue> dict)
        {
            return dict.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
        }

        /// <summary>
        /// The first item for each key wins; for later duplicates valueSelector is not called at
        /// all. Example: keys a, b, a from items 1, 2, 3 give {a: 1, b: 2}.
        /// </summary>
        public static IDictionary<TKey, TValue> ToDistinctDictionary<T, TKey, TValue>(this IEnumerable<T> collection, Func<T, TKey> keySelector, Func<T, TValue> valueSelector) 
        {
            var dict = new Dictionary<TKey, TValue>();
            
            foreach (var i in collection)
            {
                var aKey = keySelector(i);
                                
                if (!dict.ContainsKey(aKey))
                {
                    dict[aKey] = valueSelector(i);
                }
            }

            return dict;
        }

        /// <summary>
        /// Two nulls count as equal and exactly one null as unequal; otherwise lengths must match
        /// and each pair of elements must match under the default comparer, in order.
        /// </summary>
        public static bool IsArrayEqual<T>(this T[] arr, T[] other)
        {
            if (arr == null && other == null)
            {
                return true;
            }
            if (arr == null || other == null)
            {
                return false;
            }

            if (arr.Length != other.Length)
            {
                return false;
            }

            for (int i = 0; i < arr.Length; i++)
            {
                if (!EqualityComparer<T>.Default.Equals(arr[i], other[i]))
                {
                   return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Null elements map to null, which string.Join writes as an empty string, so [1, null, 2]
        /// with "," gives "1,,2". A null collection returns null.
        /// </summary>
        public static string Join<T>(this IEnumerable<T> collection, string separator)
        {
            if (collection == null)
            {
                return null;
            }

            return string.Join(separator, collection.Select(v => v == null ? null : v.ToString()).ToArray());
        }

        /// <summary>
        /// Hashes the ASCII bytes of s with MD5 and decodes the 16-byte digest back to a string
        /// with the ASCII encoding.
        /// </summary>
        public static string HashPassword(this string s)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            {
                var data = Encoding.ASCII.GetBytes(s);
                data = md5.ComputeHash(data);

                return Encoding.ASCII.GetString(data);
            }
        }

        public static HashSet<T> ToSet<T>(this IEnumerable<T> enumerable)
        {
            return new HashSet<T>(enumerable);
        }

        /// <summary>
        /// Walks the sequence once and returns items matching the predicate as Item1 and the rest
        /// as Item2, each list keeping input order.
        /// </summary>
        public static Tuple<List<T>, List<T>> Split<T>(this IEnumerable<T> enumerable, Predicate<T> firstTypeSelector)
        {
            var trueList = new List<T>();
            var falseList = new List<T>();

            foreach (var item in enumerable)
            {
                if (firstTypeSelector(item))
                {
                    trueList.Add(item);
                }
                else
                {
                    falseList.Add(item);
                }
            }

            return Tuple.Create(trueList, falseList);
        }

        /// <summary>
        /// value must be non-null, since its runtime type is read directly.
        /// </summary>
        public static bool IsNumber(this object value)
        {
            return TypeUtility.IsNumeric(value.GetType());
        }

        /// <summary>
        /// A null or empty list returns default(T) rather than throwing.
        /// </summary>
        public static T PickRandom<T>(this IList<T> enumerable)
        {
            if (enumerable == null || enumerable.Count == 0)
            {
                return default(T);
            }

            var random = CommonServiceFactory.GetService<IRandom>();

            return enumerable[random.Random.Next(0, enumerable.Count)];
        }

        /// <summary>
        /// Unlike PickRandom, there is no empty check: the list must hold at least one item or the
        /// indexing throws. The chosen item is removed, so the list shrinks by one.
        /// </summary>
        public static T RemoveRandom<T>(this IList<T> enumerable)
        {
            var random = CommonServiceFactory.GetService<IRandom>();
            int idx = random.Random.Next(0, enumerable.Count);
            T result = enumerable[idx];
            enumerable.RemoveAt(idx);
            return result;
        }

        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> list)
        {
            if (list == null) 
            {
                return null;
            }

            // Works on a copy, so the caller's sequence is left unchanged and a List<T> is
            // returned.
            var l = list.ToList();
            var random = CommonServiceFactory.GetService<IRandom>();

            // Fisher-Yates shuffle... 
            // http://en.wikipedia.org/wiki/Fisher-Yates_shuffle#The_modern_algorithm
            for (int i = l.Count - 1; i > 0; i--)
            {
                // Next(i + 1) yields 0..i inclusive, so an element may stay where it is.
                var k = random.Random.Next(i + 1);

                var value = l[i];
                l[i] = l[k];
                l[k] = value;
            }

            return l;
        }
        
        /// <summary>
        /// Each pair must be {item, weight}: the item must be a T, and the weight must be a boxed
        /// int exactly, so a long or short weight is rejected.
        /// </summary>
        public static T PickRandomWeighted<T>(params object[][] pairs)
        {
            foreach (var p in pairs)
            {
                if (p.Length != 2)
                {
                    throw new ArgumentException("Each pair must have exactly two items.");
                }

                if (!(p[0] is T))
                {
                    throw new ArgumentException("The first argument of each pair must be T");
                }

                if (p[1].GetType() != typeof(int))
                {
                    throw new ArgumentException("The second argument of each pair must be an int");
                }
            }

            var tuples = pairs.Select(pair => Tuple.Create((T)pair[0], (int)pair[1])).ToList();
            return PickRandomWeighted(tuples);
        }

        /// <summary>
        /// Weights are read once per item into tuples, then the shared range search picks one using
        /// the caller's Random.
        /// </summary>
        public static T PickRandomWeighted<T>(this IEnumerable<T> enumerable, Func<T, int> weightSelector, Random random) 
        {
            return PickRandomWeighted(enumerable.Select(i => Tuple.Create(i, weightSelector(i))).ToList(), random);
        }

        public static T PickRandomWeighted<T>(this IEnumerable<T> enumerable, Func<T, int> weightSelector)
        {
            return PickRandomWeighted(enumerable.Select(i => Tuple.Create(i, weightSelector(i))).ToList());
        }
        
        /// <summary>
        /// Uses the Random from the registered IRandom service.
        /// </summary>
        public static T PickRandomWeighted<T>(this IList<Tuple<T, int>> enumerable)
        {
            var random = CommonServiceFactory.GetService<IRandom>();
            return PickRandomWeighted(enumerable, random.Random);
        }

        /// <summary>
        /// One item's inclusive slot of integers within [0, sum); Start and End are stored as
        /// doubles but always hold whole numbers.
        /// </summary>
        public  class ItemWithWeightRange<T>
        {
            public T Item;
            public double Start;
            public double End;
        }
        
        /// <summary>
        /// Lays each item's weight out as a run of consecutive integers and picks one number
        /// uniformly from [0, sum), so each item's chance is weight/sum. If the total weight is
        /// below 1, it falls back to a uniform PickRandom.
        /// </summary>
        public static T PickRandomWeighted<T>(this IList<Tuple<T, int>> enumerable, Random random)
        {
            int sum = enumerable.Sum(x => x.Item2);
            if (sum < 1)
            {
                return enumerable.PickRandom().Item1;
            }

            // Starting at -1 makes the first range begin at 0. Weights 3, 1, 2 give ranges [0,2],
            // [3,3] and [4,5]; a weight of 0 gives Start above End, so that item can never be
            // picked.
            int currentStart = -1;
            var ranges = new List<ItemWithWeightRange<T>>();
            foreach (var item in enumerable)
            {
                int start = currentStart + 1;
                int end = currentStart + item.Item2;

                ranges.Add(new ItemWithWeightRange<T>
                {
                    Item = item.Item1,
                    Start = start,
                    End = end
                });

                currentStart = end;
            }

            // Binary search over ranges, which are sorted and contiguous. Example: with the ranges
            // above, a roll of 4 checks id 1 (End 3), moves min to 2, then finds [4,5] and returns
            // the third item.
            int random1 = random.Next(0, sum);
            int min = 0;
            int max = ranges.Count - 1;
            while (true)
            {
                int id = (min + max) / 2;
                if (random1 > ranges[id].End)
                {
                    min = (id + 1);
                    continue;
                }

                if (random1 < ranges[id].Start)
                {
                    max = (id - 1);
                    continue;
                }

                return ranges[id].Item;
            }

        }

        /// <summary>
        /// When the parent is null, get is never called and the default is returned.
        /// </summary>
        public static TReturn SafeValue<TParent, TReturn>(this TParent parentObject, Func<TParent, TReturn> get, TReturn defaultValue) where TParent : class
        {
            return parentObject == null ? defaultValue : get(parentObject);
        }


        /// <summary>
        /// Joins in English list form: none gives "", one word gives itself, two give "a and b",
        /// three or more give "a, b, and c" with a comma before "and".
        /// </summary>
        public static string GramaticalJoin(this ICollection<string> words)
        {
            if(words.Count == 0)
            {
                return "";
            }

            if (words.Count == 1)
            {
                return words.First();
            }

            if (words.Count == 2)
            {
                return words.Join(" and ");
            }

            return words.Take(words.Count - 1).Join(", ") + ", and " + words.Last();

        }

        /// <summary>
        /// An index past the end is clamped to the last element; the list must be non-empty, and a
        /// negative index is not clamped.
        /// </summary>
        public static T GetOrLast<T>(this IList<T> collection, int index)
        {
            return collection[Math.Min(index, collection.Count - 1)];
        }

        public static string AsString(this object instance)
        {
            if (instance == null)
            {
                return String.Empty;
            }

            return instance.ToString();
        }

        public static string AsString(this object instance, String defaultText)
        {
            if(instance == null)
            {
                return defaultText;
            }

            return instance.ToString();
        }

        /// <summary>
        /// Copies the sequence to an array and uses the params overload, which tests membership
        /// with the default equality comparer.
        /// </summary>
        public static bool In<T>(this T instance, IEnumerable<T> collection)
        {
            return instance.In(collection.ToArray());
        }

        public static bool In<T>(this T instance, params T[] collection)
        {
            return collection.Contains(instance);
        }

        #region Helper_Methods
        
        /// <summary>
        /// Returns the value so the check can be chained inline; on null it throws
        /// ArgumentException with the name in the message.
        /// </summary>
        public static T ThrowIfNull<T>(this T value, String variableName) where T:class
        {
            if (value == null)
            {
                throw new ArgumentException(String.Format("Value is Null: {0}", variableName));
            }
            return value;
        }

        /// <summary>
        /// Copies every public instance property that is both readable and writable, using source's
        /// runtime type. Reference-typed values are assigned as they are, so the copy is shallow
        /// and both objects share them.
        /// </summary>
        public static void MemberwiseCloneTo(this Object source, Object dest)
        {
            foreach (PropertyInfo prop in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy))
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    prop.SetValue(dest, prop.GetValue(source, emptyArgs), emptyArgs);
                }
            }
        }

        /// <summary>
        /// The message is formatted with args only when check is true; otherwise value is returned
        /// for chaining.
        /// </summary>
        public static T ThrowIf<T>(this T value, Boolean check, String message, params Object[] args) where T : class
        {
            if (check)
            {
                throw new ArgumentException(String.Format(message, args));
            }
            return value;
        }

        /// <summary>
        /// Only tests Enum.IsDefined, so a flags combination that has no named member of its own is
        /// rejected.
        /// </summary>
        public static Enum ThrowIfNullOrNotDefined(this Enum value, Type enumType, string paramName)
        {
            if (!Enum.IsDefined(enumType, value))
            {
                throw new ArgumentException(String.Format("value {0} is not a valid enumeration of type: {1}", value, enumType.Name), paramName);
            }
            return value;
        }


        /// <summary>
        /// A null element yields an empty list; otherwise the list holds just that element.
        /// </summary>
        public static List<T> ConvertElementToList<T>(this T element) where T : class
        {
            if (element == null)
            {
                return new List<T>();
            }
            var list = new List<T>();
            list.Add(element);
            return list;
        }

        #endregion
    }
}
