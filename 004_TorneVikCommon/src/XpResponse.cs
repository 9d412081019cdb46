using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class XpResponse
    {
        /// <summary>
        /// Experience points by user id.
        /// </summary>
        [ProtoMember(1)] public Dictionary<int, int> XpByUser { get; set; }

        /// <summary>
        /// Level by user id.
        /// </summary>
        [ProtoMember(2)] public Dictionary<int, int> LevelByUser { get; set; }
    }
}
