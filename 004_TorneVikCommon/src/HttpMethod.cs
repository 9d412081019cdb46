/*
 * HTTP request verbs as a protobuf enum with fixed numbers 0 to 3.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum HttpMethod
    {
        [ProtoEnum]
        GET = 0,
        [ProtoEnum]
        POST = 1,
        [ProtoEnum]
        PUT = 2,
        [ProtoEnum]
        DELETE = 3
    }
}
