/*
 * Top-level payload bundling sections, marquees and events with a version string. Sections list
 * integer event ids, while the EventModel objects themselves travel in Events.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace TorneVik.Common
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class EventsResponse
    {
        [ProtoMember(1)]
        public List<SectionModel> Sections { get; set; }

        [ProtoMember(2)]
        public List<MarqueeModel> Marquees { get; set; }

        [ProtoMember(3)]
        public List<EventModel> Events { get; set; }

        [ProtoMember(4)]
        public string Version { get; set; }
    }
}
