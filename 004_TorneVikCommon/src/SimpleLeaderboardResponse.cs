/*
 * Generic protobuf response holding leaderboard entries for a UserInfo type with a parameterless
 * constructor, plus a separate 64-bit TotalCount.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

namespace TorneVik.Common
{

	[ProtoContract]
	[SuppressMessage("Microsoft.Performance", "CA1812")]
	[ProtobufGenericType(typeof(Response<>))]
	public class SimpleLeaderboardResponse<T> where T : UserInfo, new()
	{
		[ProtoMember(1)] public List<LeaderboardEntry<T>> Leaderboard { get; set; }
		[ProtoMember(2)] public long TotalCount { get; set; }
	}
}
