/*
 * Kinds of Facebook request, numbered from 1, so a default-initialized zero matches no member.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    /// <summary>
    ///     Type of request.
    /// </summary>
    [ProtoBuf.ProtoContract()]
    public enum FacebookRequestType
    {
        [ProtoBuf.ProtoEnum]
        RequestAid = 1,

        [ProtoBuf.ProtoEnum]
        SendAid = 2,
    }
}
