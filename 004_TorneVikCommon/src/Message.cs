/*
 * Protobuf contract for one chat message, with fields numbered one to seven. The ProtoMember
 * numbers, not the property names, identify fields on the wire, so changing a number breaks peers
 * that still use the old one.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using TorneVik.Common.Presence;

namespace TorneVik.Common
{
    [ProtoContract] [ProtobufGenericType(typeof(Response<>))] [ProtobufGenericType(typeof(Response<List<Message>>))]
    public class Message
    {
        [ProtoMember(1)]
        public long Id { get; set; }
        [ProtoMember(2)]
        public String ConversationId { get; set; }
        [ProtoMember(3)]
        public int SenderUserId { get; set; }
        [ProtoMember(4)]
        public String Text { get; set; }
        [ProtoMember(5)]
        public MessageType MessageType { get; set; }
        [ProtoMember(6)]
        public DateTime SentDate { get; set; }
        [ProtoMember(7)]
        public Attachment Attachment { get; set; }
    }
}
