/*
 * Protobuf message holding buff definitions in a dictionary keyed by string, together with a
 * version string for the whole set.
 */
using System;
using ProtoBuf;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common.Modules.Buffs {
[ProtoContract]
[ProtobufGenericType(typeof(Response<>))]
public class BuffsManifest
{
	public BuffsManifest() {}

	[ProtoMember(1)]
	public Dictionary<string, BuffDto> Buffs  { get; set; }

	[ProtoMember(2)]
	public string Version {get; set;}
}

} // namespace
