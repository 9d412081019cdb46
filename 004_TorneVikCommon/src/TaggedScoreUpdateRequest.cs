using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

namespace TorneVik.Common
{
	[ProtoContract]
	[SuppressMessage("Microsoft.Performance", "CA1812")]
	public class TaggedScoreUpdateRequest : Request
	{
		[ProtoMember(1)] public List<string> Tags { get; set; }
		/// <summary>
		/// The score is a long here, while PlayerStateBase.Score is an int.
		/// </summary>
		[ProtoMember(2)] public long Score { get; set; }

		/// <summary>
		/// The id of the user that owns the session token
		/// </summary>
		[ProtoMember(3)] public int? SessionTokenUserId { get; set; }
	}
}
