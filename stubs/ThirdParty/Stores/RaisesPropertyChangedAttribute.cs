// Stand-in for the Stores data-binding package's RaisesPropertyChangedAttribute (Stores): marks a field whose
// changes raise property-changed for the named properties. Nothing in the game reads the marking.
using System;

namespace Stores
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RaisesPropertyChangedAttribute : Attribute
    {
        public RaisesPropertyChangedAttribute(params string[] propertyNames)
        {
        }
    }
}
