// Stand-in for the game engine's UnityEngine.JsonUtility: reads JSON into the fields the engine serializes
// (public or [SerializeField], not [NonSerialized]): numbers, strings, bools, enums, arrays, List<T> and nested
// [Serializable] classes and structs. Unknown names are ignored, missing ones keep their value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object target = New(type);
            FromJsonOverwrite(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                // No ISerializationCallbackReceiver callback runs in this stub, while Unity's
                // JsonUtility calls OnAfterDeserialize on objects that implement it.
                Fill(doc.RootElement, objectToOverwrite);
            }
        }

        /// <summary>A new instance as the serializer makes one: by its parameterless constructor when it has one.</summary>
        internal static object New(Type type)
        {
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        private static void Fill(JsonElement json, object target)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        continue;
                    }
                    JsonElement value;
                    if (json.TryGetProperty(f.Name, out value))
                    {
                        object converted;
                        if (TryConvert(value, f.FieldType, f.GetValue(target), out converted))
                        {
                            f.SetValue(target, converted);
                        }
                    }
                }
            }
        }

        private static bool TryConvert(JsonElement json, Type type, object existing, out object result)
        {
            result = null;
            if (type == typeof(string))
            {
                result = json.ValueKind == JsonValueKind.String ? json.GetString() : json.ValueKind == JsonValueKind.Null ? null : json.GetRawText();
                return true;
            }
            if (type == typeof(bool))
            {
                result = json.ValueKind == JsonValueKind.True || (json.ValueKind == JsonValueKind.Number && json.GetDouble() != 0);
                return json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False || json.ValueKind == JsonValueKind.Number;
            }
            if (type.IsEnum)
            {
                if (json.ValueKind != JsonValueKind.Number)
                {
                    return false;
                }
                result = Enum.ToObject(type, json.GetInt64());
                return true;
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (json.ValueKind != JsonValueKind.Number)
                {
                    return false;
                }
                result = Convert.ChangeType(json.GetDouble(), type, CultureInfo.InvariantCulture);
                if (type == typeof(long) || type == typeof(ulong) || type == typeof(int) || type == typeof(uint))
                {
                    long l;
                    result = json.TryGetInt64(out l) ? Convert.ChangeType(l, type, CultureInfo.InvariantCulture) : result;
                }
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return false;
            }
            // An element type that is itself an array or List is filled here too, whereas Unity's
            // serializer leaves jagged arrays and lists of lists out.
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                if (json.ValueKind != JsonValueKind.Array)
                {
                    return false;
                }
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in json.EnumerateArray())
                {
                    object converted;
                    list.Add(TryConvert(item, element, null, out converted) ? converted : (element.IsValueType ? Activator.CreateInstance(element) : null));
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    result = array;
                }
                else
                {
                    result = list;
                }
                return true;
            }
            if (json.ValueKind == JsonValueKind.Object && (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false)))
            {
                object target = existing ?? New(type);
                Fill(json, target);
                result = target;
                return true;
            }
            return false;
        }
    }
}
