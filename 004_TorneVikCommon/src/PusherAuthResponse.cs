/*
 * Protobuf payload carrying an auth string and a channel data string, registered for the generic
 * Response type.
 */
using ProtoBuf;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common {
[ProtoContract]
[ProtobufGenericType(typeof(Response<>))]
public class PusherAuthResponse
{
	public PusherAuthResponse() {}

	[ProtoMember(1)]
	public string Auth {get; set;}

	[ProtoMember(2)]
	public string ChannelData {get; set;}
}

} // namespace
