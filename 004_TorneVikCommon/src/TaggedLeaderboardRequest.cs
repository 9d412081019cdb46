/*
 * Adds a list of tag strings to LeaderboardRequest; because the class is marked Obsolete, any use
 * of it raises a compiler warning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common
{
	[SuppressMessage("Microsoft.Performance", "CA1812")]
	[Obsolete("Use SimpleLeaderboardRequest and feature specific leaderboard endpoints")]
	public class TaggedLeaderboardRequest : LeaderboardRequest
	{
		public List<string> Tags { get; set; }
	}
}
