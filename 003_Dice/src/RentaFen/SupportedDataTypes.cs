using System;

namespace RentaFen
{
    /// <summary>
    /// Put on a view model's SetData to name the data types it can show; MixedCollectionBinding
    /// picks the view model for an item by these.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SupportedDataTypes : Attribute
    {
        public readonly Type[] bindingTypes;

        public SupportedDataTypes(params Type[] types)
        {
            bindingTypes = types ?? new Type[0];
        }
    }
}
