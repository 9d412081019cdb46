/*
 * Inbox entry carrying a reward id, title, item type, creation time, reward list and metadata.
 * Metadata stays a raw string here, with no cached parsing helper.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace TorneVik.Common
{
    [ProtoContract]
    public class RewardInboxEntryModel
    {
        [ProtoMember(1)]
        public string RewardId { get; set; }

        [ProtoMember(2)]
        public string Title { get; set; }

        [ProtoMember(3)]
        public string Metadata { get; set; }

        [ProtoMember(4)]
        public RewardInboxItemType ItemType { get; set; }

        [ProtoMember(5)]
        public List<RewardModel> Rewards { get; set; }

        [ProtoMember(6)]
        public DateTime Created { get; set; }
    }
}
