/*
 * Protobuf request contract that carries one auth code string as field 1.
 */
using ProtoBuf;
using ProtoBuf.ServiceModel;

namespace TorneVik.Common
{
    [ProtoContract]
    public class GooglePlayGamesRequest : Request
    {
        [ProtoMember(1)]
        public string AuthCode { get; set; }
    }
}
