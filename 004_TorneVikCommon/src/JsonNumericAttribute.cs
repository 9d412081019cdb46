/*
 * Declares a marker attribute with no data, applicable once and only to enums.
 */
using System;

namespace TorneVik.Common
{
    [System.AttributeUsage(System.AttributeTargets.Enum, AllowMultiple = false)]
    public class JsonNumericAttribute : System.Attribute
    {
        public JsonNumericAttribute()
        {
        }
    }
}
