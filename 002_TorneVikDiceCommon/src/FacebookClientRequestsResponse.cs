/*
 * Protobuf response returning a list of FacebookClientRequest records. Each record pairs a request
 * id with recipient and sender identities, an optional active timestamp and a timestamp.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class FacebookClientRequest
    {
        [ProtoMember(1)]
        public String FacebookRequestId { get; set; }

        [ProtoMember(2)]
        public String RecipientFacebookUserId { get; set; }

        [ProtoMember(3)]
        public int SenderUserId { get; set; }

        [ProtoMember(4)]
        public String SenderFacebookUserId { get; set; }

        /// <summary>
        /// Nullable, unlike Timestamp, so an unset value reads back as null rather than 0.
        /// </summary>
        [ProtoMember(5)]
        public long? ActiveTimestamp { get; set; }

        [ProtoMember(6)]
        public long Timestamp { get; set; }
    }

    [ProtoContract]
    [ProtobufGenericType(typeof (Response<>))]
    public class FacebookClientRequestsResponse
    {
        [ProtoMember(1)]
        public List<FacebookClientRequest> Requests { get; set; }
    }

}
