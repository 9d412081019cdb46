/*
 * Protobuf-serialized domain event with one int, one string and one bool field, marked as server
 * event data.
 */
using System;
using ProtoBuf;

namespace TorneVik.Common
{
	[ProtoContract]
	[ServerEventData]
	public class ServerTestEvent : IDomainEvent
	{
		[ProtoMember(1)]
		public int Number { get; set; }
		[ProtoMember(2)]
		public string String { get; set; }
		[ProtoMember(3)]
		public bool Boolean { get; set; }
	}
}
