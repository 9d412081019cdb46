/*
 * Pairs an object with one of its properties' reflection metadata, so the property can later be
 * read from that object.
 */
using System.Reflection;

namespace RentaFen
{
    internal class ParentPropertyValueProvider
    {
        internal object Host { get; set; }

        internal PropertyInfo PropInfo { get; set; }
    }
}
