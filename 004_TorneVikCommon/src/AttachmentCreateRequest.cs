/*
 * Protobuf request that uploads an attachment inline as base64 text, with its MIME type.
 */
using System;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class AttachmentCreateRequest
    {
        [ProtoMember(1)] public String Base64Payload { get; set; }
        [ProtoMember(2)] public String MimeType { get; set; }
    }
}
