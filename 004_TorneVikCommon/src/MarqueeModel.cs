/*
 * Describes a marquee entry sent as protocol buffers, carrying timing, display text, rewards and a
 * Metadata string. It handles metadata the same way as EventModel: GetMetadata parses Metadata
 * through the IJsonSerializer from CommonServiceFactory on first use and caches the dictionary.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace TorneVik.Common
{
    [ProtoBuf.ProtoContract]
    public class MarqueeModel
    {
        [ProtoBuf.ProtoMember(1)]
        public int Id { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public int Order { get; set; }

        [ProtoBuf.ProtoMember(3)]
        public DateTime StartTime { get; set; }

        [ProtoBuf.ProtoMember(4)]
        public DateTime EndTime { get; set; }

        [ProtoBuf.ProtoMember(5)]
        public bool HideDuration { get; set; }

        [ProtoBuf.ProtoMember(6)]
        public int DurationSeconds { get; set; }

        [ProtoBuf.ProtoMember(7)]
        public string IconUrl { get; set; }

        [ProtoBuf.ProtoMember(8)]
        public string BannerBackground { get; set; }

        [ProtoBuf.ProtoMember(9)]
        public EventCategory Category { get; set; }

        [ProtoBuf.ProtoMember(10)]
        public string Title { get; set; }

        [ProtoBuf.ProtoMember(11)]
        public string Subtitle { get; set; }

        [ProtoBuf.ProtoMember(12)]
        public string ButtonText { get; set; }

        [ProtoBuf.ProtoMember(13)]
        public string DeepLinkUrl { get; set; }

        [ProtoBuf.ProtoMember(14)]
        public List<RewardModel> Rewards { get; set; }

        [ProtoBuf.ProtoMember(15)]
        public string Metadata { get; set; }

        /// <summary>
        /// Cache behind GetMetadata. It is not serialized, so it is null again after every
        /// deserialization.
        /// </summary>
        Dictionary<string, object> _metadata;
        public Dictionary<string, object> GetMetadata()
        {
            // Returns null while Metadata is null or empty. Once a non-null dictionary is cached,
            // later changes to Metadata are ignored.
            if (_metadata == null && !String.IsNullOrEmpty(Metadata))
                _metadata = CommonServiceFactory.GetService<IJsonSerializer>().DeserializeMetadata(Metadata);
            return _metadata;
        }
    }
}
