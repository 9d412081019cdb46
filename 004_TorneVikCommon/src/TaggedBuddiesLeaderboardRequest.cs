/*
 * Extends BuddiesLeaderboardRequest with a list of tag strings; Tags carries no ProtoMember
 * attribute here.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common
{
	[SuppressMessage("Microsoft.Performance", "CA1812")]
	public class TaggedBuddiesLeaderboardRequest : BuddiesLeaderboardRequest
	{
		public List<string> Tags { get; set; }
	}
}
