using System;
using System.Collections.Generic;

namespace TorneVik.Common
{
    /// <summary>
    /// Use this attribute in conjuncation with [ProtoContract] for classes to apply protobuf-net's surrogate serializer on your types.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class ProtobufSurrogateAttribute : Attribute
    {
        public ProtobufSurrogateAttribute(Type type)
        {
            SurrogateType = type;
        }

        public Type SurrogateType { get; set; }
    }
    
    /// <summary>
    /// Method to convert 2D Collection to proto compatible data structure
    /// </summary>
    public static class ProtobufSurrogateExtensions
    {
        /// <summary>
        /// Method to convert List of Lists to dictionary
        /// </summary>
        /// <param name="list">List of Lists</param>
        /// <returns>Dictionary</returns>
        public static Dictionary<int, List<T>> ToListDictionary<T>(this List<List<T>> list)
        {
            // Null or empty input gives null, not an empty dictionary. Example: [[a], [b, c]]
            // becomes {0: [a], 1: [b, c]}; inner lists are shared, not copied.
            Dictionary<int, List<T>> dictionary = null;

            if (!list.IsNullOrEmpty())
            {
                dictionary = new Dictionary<int, List<T>>();
                for (var i = 0; i < list.Count; i++)
                {
                    dictionary[i] = list[i];
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Method to convert dictionary to list of lists
        /// </summary>
        /// <param name="dictionary">Dictionary</param>
        /// <returns>List of Lists</returns>
        public static List<List<T>> ToNestedList<T>(this Dictionary<int, List<T>> dictionary)
        {
            List<List<T>> nestedList = null;

            if (!dictionary.IsNullOrEmpty())
            {
                // Keys must be exactly 0 through Count-1; any key outside that range throws
                // IndexOutOfRangeException. Enumeration order does not matter, since each key
                // picks its own slot.
                var array = new List<T>[dictionary.Count];
                foreach (var kvpInnerList in dictionary)
                {
                    array[kvpInnerList.Key] = kvpInnerList.Value;

                }
                nestedList = new List<List<T>>(array);
            }
            return nestedList;
        }
    }   
}
