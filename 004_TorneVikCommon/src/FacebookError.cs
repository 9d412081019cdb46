/*
 * Error subtype, included as protobuf subtype 100, that adds Facebook's own error code.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class FacebookError : Error
    {
        [ProtoMember(101)] public int FacebookErrorCode { get; set; }
    }
}
