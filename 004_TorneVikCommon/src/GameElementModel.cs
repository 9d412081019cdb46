/*
 * Serialized key and raw metadata string, with no parsing helper, unlike EventModel.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoBuf.ProtoContract]
    public class GameElementModel
    {
        [ProtoBuf.ProtoMember(1)]
        public string Key { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public string Metadata { get; set; }
    }
}
