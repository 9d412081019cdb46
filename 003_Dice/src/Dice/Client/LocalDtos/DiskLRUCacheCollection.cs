/*
 * Protobuf-serialized map from a string key to a disk cache entry record.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Dice.Client.LocalDtos
{
	[ProtoContract]
	public class DiskLRUCacheCollection
	{
		[ProtoMember(1)]
		public Dictionary<string, DiskLRUCacheEntry> Entries
		{
			get;
			set;
		}
	}
}
