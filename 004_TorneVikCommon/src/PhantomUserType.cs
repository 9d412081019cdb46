/*
 * Protobuf enum naming the two kinds of phantom user.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [JsonNumeric]
    [ProtoContract]
    public enum PhantomUserType
    {
        [ProtoEnum]
        Facebook = 0,
        [ProtoEnum]
        Incentive = 1
    }
}
