/*
 * The state of a sit-and-go entry: Active is 0 and Finished is 1.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum SitAndGoStatus
    {
        [ProtoEnum]
        Active = 0,
        [ProtoEnum]
        Finished = 1
    }
}
