/*
 * Protobuf message for a buff held by a user, with a ledger entry kind and an optional expiry. It
 * is registered as a Response payload both alone and as a list.
 */
using System;
using ProtoBuf;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common.Modules.Buffs
{
	[ProtoContract]
	[ProtobufGenericType (typeof(Response<>))]
	[ProtobufGenericType (typeof(Response<List<UserBuffDto>>))]
	public class UserBuffDto
	{
		public UserBuffDto ()
		{
		}

		[ProtoMember (1)]
		public string Id { get; set; }

		[ProtoMember (2)]
		public string CommodityKey { get; set; }

		[ProtoMember (3)]
		public string Category { get; set; }

		[ProtoMember (4)]
		public string Type { get; set; }

		[ProtoMember (5)]
		public LedgerEntryType LedgerEntryType { get; set; }

		[ProtoMember (6)]
		public DateTime? Expiry { get; set; }

		/// <summary>
		/// Permanent when the expiry is absent or equals DateTime.MaxValue, so both of these "never
		/// expires" encodings are accepted.
		/// </summary>
		public bool IsPermanent { get { return !Expiry.HasValue || Expiry.Value == DateTime.MaxValue; } }

	}
}
