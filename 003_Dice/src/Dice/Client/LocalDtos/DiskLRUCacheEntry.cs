/*
 * Protobuf record of one cached file: its name, last access time and size in fields 1 to 3.
 */
using System;
using ProtoBuf;

namespace Dice.Client.LocalDtos
{
	[ProtoContract]
	public class DiskLRUCacheEntry
	{
		[ProtoMember(1)]
		public string Filename
		{
			get;
			set;
		}

		[ProtoMember(2)]
		public DateTime LastAccessed
		{
			get;
			set;
		}

		[ProtoMember(3)]
		public ulong Size
		{
			get;
			set;
		}

		public override string ToString()
		{
			// Formats as [DiskLRUCacheEntry Filename=…, LastAccessed=…, Size=…].
			return $"[{"DiskLRUCacheEntry"} Filename={Filename}, LastAccessed={LastAccessed}, Size={Size}]";
		}
	}
}
