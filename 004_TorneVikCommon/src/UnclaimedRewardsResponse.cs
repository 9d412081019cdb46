/*
 * Protobuf response listing RewardInboxEntryModel entries with a version string, tagged with
 * ProtobufGenericType referring to Response<>.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

namespace TorneVik.Common
{
	[ProtoContract]
	[SuppressMessage("Microsoft.Performance", "CA1812")]
	[ProtobufGenericType(typeof(Response<>))]
	public class UnclaimedRewardsResponse
	{
		[ProtoMember(1)] public List<RewardInboxEntryModel> UnclaimedRewards { get; set; }

		[ProtoMember(2)] public string Version { get; set; }
	}
}
