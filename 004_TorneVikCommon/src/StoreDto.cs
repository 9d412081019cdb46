/*
 * Protocol Buffers contracts for a store: a versioned dictionary maps keys to storefront mappings.
 * Each mapping wraps one storefront with an optional date window, and each storefront lists named
 * entries that point to a store listing.
 */
namespace TorneVik.Common {
    using System;
    using System.Collections.Generic;

    using ProtoBuf;

    [ProtoContract]
    public class StoreDto {
        [ProtoMember(1)]
        public Dictionary<string, StoreFrontMappingDto> StoreFronts { get; set; }
        [ProtoMember(2)]
        public string Version { get; set; }
    }

    [ProtoContract]
    public class StoreFrontDto {
        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public List<StoreFrontStoreListingDto> Listings { get; set; }
    }

    [ProtoContract]
    public class StoreFrontMappingDto {
        [ProtoMember(1)]
        public StoreFrontDto StoreFront { get; set; }
        /// <summary>
        /// Both dates are nullable, so a mapping can carry a start, an end, both or neither.
        /// </summary>
        [ProtoMember(2)]
        public DateTime? StartDate { get; set; }
        [ProtoMember(3)]
        public DateTime? EndDate { get; set; }
    }

    [ProtoContract]
    public class StoreFrontStoreListingDto {
        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public StoreListingSkuDto StoreListing { get; set; }
    }
}
