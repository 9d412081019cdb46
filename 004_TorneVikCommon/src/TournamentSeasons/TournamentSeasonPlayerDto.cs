using System.Diagnostics;

namespace TorneVik.Common.TournamentSeasons
{
	/// <summary>
	/// Stats for a player in a single season
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class TournamentSeasonPlayerDto
	{
		/// <summary>
		/// How many entries the player bought into tournaments in this season
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public int TotalEntries
		{
			get { return this.totalEntries; }
			set { this.totalEntries = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int totalEntries;

		/// <summary>
		/// How many tournaments has the user won in this season
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		public int TotalRewards
		{
			// Despite the name, the documented meaning is the number of tournaments won.
			get { return this.totalRewards; }
			set { this.totalRewards = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int totalRewards;

		/// <summary>
		/// Players average finish in this season
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		public double AverageScore
		{
			// A double, unlike the long AverageScore on SitAndGoTierModel; the two are not
			// interchangeable.
			get { return this.averageScore; }
			set { this.averageScore = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double averageScore;

		/// <summary>
		/// Players rank in this season
		/// </summary>
		[ProtoBuf.ProtoMember(4)]
		public long Rank
		{
			// 0 when absent, so a rank of 0 should be read as "no rank" rather than first place.
			get { return this.rank; }
			set { this.rank = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long rank;
	}
}
