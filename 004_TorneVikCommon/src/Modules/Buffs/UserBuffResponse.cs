/*
 * Protobuf payload pairing one user buff with a server timestamp, registered for wrapping in the
 * generic Response type.
 */
using System;
using ProtoBuf;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common.Modules.Buffs
{
[ProtoContract]
[ProtobufGenericType(typeof(Response<>))]
public class UserBuffResponse
{
	public UserBuffResponse() {}

	[ProtoMember(1)]
	public UserBuffDto UserBuff {get; set;}

	[ProtoMember(2)]
	public DateTime CurrentServerTime { get; set; }
}
}
