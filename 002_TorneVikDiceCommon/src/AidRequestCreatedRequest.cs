/*
 * Request message recording a created aid request: its identifier, the user ids in FacebookUserIds
 * that it targets, and a content variant number.
 */
using System;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class AidRequestCreatedRequest : Request
    {
        [ProtoMember(1)]
        public String RequestId { get; set; }

        [ProtoMember(2)]
        public String[] FacebookUserIds { get; set; }

        [ProtoMember(3)]
        public int ContentVariantId { get; set; }
    }
}
