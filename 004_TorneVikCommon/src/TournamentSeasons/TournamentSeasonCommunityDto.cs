using System.Diagnostics;

namespace TorneVik.Common.TournamentSeasons
{
	/// <summary>
	/// Stats about the community as a whole in a single season
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class TournamentSeasonCommunityDto
	{
		/// <summary>
		/// How many matches were played by all players so far this season
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public int TotalMatchesPlayed
		{
			// An int counter for the whole season; it defaults to 0 when absent.
			get { return this.totalMatchesPlayed; }
			set { this.totalMatchesPlayed = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int totalMatchesPlayed;
	}
}
