namespace TorneVik.Common
{
    using System.Collections.Generic;

    using JetBrains.Annotations;

    /// <summary>
    /// Not a ProtoContract, so this type is not carried by the protobuf-net serializer.
    /// </summary>
    [PublicAPI]
    public class StoreListRequest
    {
        /// <summary>
        /// Optional alternate StoreFront keys to use for mapping StoreFronts defaults.
        /// Keys correspond to that StoreFront key of the mapping (by index of both lists)
        /// </summary>
        public List<string> StoreFrontMappingOverrides { get; set; }

        /// <summary>
        /// The Store Fronts to target for Scheduled StoreFronts defaults.  Note by targeting
        /// a Scheduled StoreFront, if that StoreFront is not return in the results, that StoreFront
        /// will be considered offline.
        /// </summary>
        public List<string> TargetedScheduledStoreFronts { get; set; }

        public string StoreVersion { get; set; }

        public string StoreMapName { get; set; }
    }
}
