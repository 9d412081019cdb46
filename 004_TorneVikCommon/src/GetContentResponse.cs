/*
 * Protobuf contracts for a content listing. GetContentResponse carries ContentItem entries plus
 * two version strings. Each item pairs an item string and URL with string-to-string metadata and
 * small, medium and large thumbnail URLs.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class ContentItem
    {
        [ProtoMember(1)]
        public string Item { get; set; }

        [ProtoMember(2)]
        public string Url { get; set; }

        [ProtoMember(3)]
        public Dictionary<string, string> Metadata { get; set; }

        [ProtoMember(4)]
        public string ThumbnailSmallUrl { get; set; }

        [ProtoMember(5)]
        public string ThumbnailMediumUrl { get; set; }

        [ProtoMember(6)]
        public string ThumbnailLargeUrl { get; set; }
    }

    [ProtoContract]
    [ProtobufGenericType(typeof(Response<>))]
    public class GetContentResponse
    {
        /// <summary>
        /// Tag numbers are the wire contract, so renumbering breaks messages already serialized
        /// with these tags.
        /// </summary>
        [ProtoMember(1)]
        public List<ContentItem> Content { get; set; }
        [ProtoMember(2)]
        public string Version { get; set; }
        [ProtoMember(3)]
        public string GameVersion { get; set; }
    }
}
