/*
 * Records whether a type implements the generic IList or IDictionary interface, looked up by name;
 * a type that implements either counts as a serializable generic collection.
 */
using System;
using System.Collections.Generic;

namespace Cymetec.Platform.MessagePack
{
    public class TypeInfo 
    {
        public TypeInfo(Type type)
        {
            // The name includes the arity suffix, so a type that implements only the non-generic
            // IList gives false.
            IsGenericList = type.GetInterface("System.Collections.Generic.IList`1") != null;
            IsGenericDictionary = type.GetInterface("System.Collections.Generic.IDictionary`2") != null;

            IsSerializableGenericCollection = IsGenericList || IsGenericDictionary;
        }

        public bool IsGenericList { get; set; }
        public bool IsGenericDictionary { get; set; }
        public bool IsSerializableGenericCollection { get; set; }
    }

}
