/*
 * Converts loosely typed values to a requested type, including enums, Guid and nullable types, and
 * tells whether a type is numeric. Both methods unwrap Nullable<T> first.
 */
using System;
using System.Globalization;

namespace TorneVik.Common
{
    public static class TypeUtility
    {
        /// <summary>
        /// Converts value to type, also into enums (from their name or number) and nullable types;
        /// null stays null (or the default of a value type).
        /// </summary>
        public static object ChangeType(object value, Type type)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
            {
                // A null for a non-nullable value type becomes that type's default, for example 0
                // for int; for int? or a reference type the result stays null.
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            }
            var target = underlying ?? type;
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target.IsEnum)
            {
                var text = value as string;
                // A string is parsed by member name or by number, ignoring case, so "finished"
                // gives Finished. Any other value, such as a boxed 4, goes through Enum.ToObject.
                return text != null ? Enum.Parse(target, text, true) : Enum.ToObject(target, value);
            }
            if (target == typeof(Guid))
            {
                // Convert.ChangeType has no conversion to Guid, so the value goes through its text
                // form.
                return Guid.Parse(value.ToString());
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        public static bool IsNumeric(Type type)
        {
            // Type.GetTypeCode reports an enum by its underlying integer type, so enums also count
            // as numeric here.
            switch (Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
