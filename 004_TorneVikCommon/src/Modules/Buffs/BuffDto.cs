/*
 * Describes one buff definition as a protobuf message. It holds identifiers, category, type,
 * display text, an icon name, free-form string metadata and an optional duration, and a missing
 * duration marks the buff as permanent.
 */
using System;
using ProtoBuf;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common.Modules.Buffs {
[ProtoContract]
[ProtobufGenericType(typeof(Response<>))]
public class BuffDto
{
	public BuffDto() {}

	[ProtoMember(1)]
	public string Id {get; set;}

	[ProtoMember(2)]
	public string CommodityKey { get; set; }

	[ProtoMember(3)]
	public string Category { get; set; }

	[ProtoMember(4)]
	public string Type { get; set; }

	[ProtoMember(5)]
	public string Name { get; set; }

	[ProtoMember(6)]
	public string Description { get; set; }

	[ProtoMember(7)]
	public TimeSpan? Duration { get; set; }

	[ProtoMember(8)]
	public string IconName { get; set; }

	[ProtoMember(9)]
	public Dictionary<string,string> MetaData { get; set; }

	/// <summary>
	/// Permanence depends only on null; a zero TimeSpan still counts as timed.
	/// </summary>
	public bool IsPermanent { get { return !Duration.HasValue; } }
}

} // namespace
