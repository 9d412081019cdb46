/*
 * Ordered, titled section whose Content nests a SectionContentModel message. Metadata is kept as a
 * raw, unparsed string.
 */
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoBuf.ProtoContract]
    public class SectionModel
    {
        [ProtoBuf.ProtoMember(1)]
        public string Title { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public SectionContentModel Content { get; set; }

        [ProtoBuf.ProtoMember(3)]
        public int Order { get; set; }

        [ProtoBuf.ProtoMember(4)]
        public string Metadata { get; set; }
    }
}
