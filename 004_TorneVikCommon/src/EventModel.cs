/*
 * Defines an event record exchanged as protocol buffers, where each numbered tag rather than the
 * property name identifies a field on the wire. Rewards travel as nested RewardModel messages.
 * GetMetadata parses the Metadata string through the IJsonSerializer from CommonServiceFactory and
 * caches the resulting dictionary.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace TorneVik.Common
{
    [ProtoBuf.ProtoContract]
    public class EventModel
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
        public string IconUrl { get; set; }

        [ProtoBuf.ProtoMember(6)]
        public EventCategory Category { get; set; }

        [ProtoBuf.ProtoMember(7)]
        public string Title { get; set; }

        [ProtoBuf.ProtoMember(8)]
        public string Subtitle { get; set; }

        [ProtoBuf.ProtoMember(9)]
        public string ButtonText { get; set; }

        [ProtoBuf.ProtoMember(10)]
        public string DeepLinkUrl { get; set; }

        [ProtoBuf.ProtoMember(11)]
        public string DetailsPageDescription { get; set; }

        [ProtoBuf.ProtoMember(12)]
        public string DetailsPageButtonText { get; set; }

        [ProtoBuf.ProtoMember(13)]
        public string DetailsPageButtonDeepLinkUrl { get; set; }

        [ProtoBuf.ProtoMember(14)]
        public string DetailsPageImageUrl { get; set; }

        [ProtoBuf.ProtoMember(15)]
        public List<RewardModel> Rewards { get; set; }

        [ProtoBuf.ProtoMember(16)]
        public string Metadata { get; set; }

        [ProtoBuf.ProtoMember(17)]
        public bool ShowInSuggestedCell { get; set; }

        [ProtoBuf.ProtoMember(18)]
        public bool HideFromEventLobby { get; set; }

        /// <summary>
        /// Cache behind GetMetadata. It has no ProtoMember tag, so it is never serialized and is
        /// null on every freshly deserialized instance.
        /// </summary>
        Dictionary<string, object> _metadata;
        public Dictionary<string, object> GetMetadata()
        {
            // Null or empty Metadata returns null. A parse that yields null is retried on the next
            // call. Once a dictionary is cached, later changes to Metadata are no longer seen.
            if (_metadata == null && !String.IsNullOrEmpty(Metadata))
                _metadata = CommonServiceFactory.GetService<IJsonSerializer>().DeserializeMetadata(Metadata);
            return _metadata;
        }
    }
}
