/*
 * Section content as a list of integer event ids plus game elements, each element keyed and
 * carrying metadata.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace TorneVik.Common
{
    [ProtoBuf.ProtoContract]
    public class SectionContentModel
    {
        [ProtoBuf.ProtoMember(1)]
        public List<int> EventIds { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public List<GameElementModel> GameElements { get; set; }
    }
}
