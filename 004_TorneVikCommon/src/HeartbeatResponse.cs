/*
 * Protobuf message reporting a time, machine name and version, registered as a generic Response
 * payload type.
 */
using System;
using ProtoBuf;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common {
[ProtoContract]
[ProtobufGenericType(typeof(Response<>))]
public class HeartbeatResponse
{
	public HeartbeatResponse() {}

	[ProtoMember(1)]
	public DateTime Time {get; set;}

	[ProtoMember(2)]
	public string MachineName {get; set;}

	[ProtoMember(3)]
	public string Version {get; set;}
}

} // namespace
