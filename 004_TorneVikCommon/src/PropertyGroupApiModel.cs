/*
 * Property group sent by id, with its properties carried as JSON.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace TorneVik.Common
{
    [ProtoContract]
    public class PropertyGroupApiModel
    {
        [ProtoMember(1)]
        public int GroupId { get; set; }

        /// <summary>
        /// Untagged, so never serialized; only PropertiesJson travels.
        /// </summary>
        public Dictionary<string, object> Properties { get; set; }

        [ProtoMember(2)]
        public string PropertiesJson { get; set; }
    }
}
