/*
 * Protobuf reference to a stored attachment, given by its URL and MIME type.
 */
using System;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class Attachment
    {
        [ProtoMember(1)] public String Url { get; set; }
        [ProtoMember(2)] public String MimeType { get; set; }
    }
}
