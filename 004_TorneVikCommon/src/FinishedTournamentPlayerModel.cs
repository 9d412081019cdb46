using System.Collections.Generic;
using System.Diagnostics;

namespace TorneVik.Common
{
	/// <summary>
	/// Model definition for a player in a Finished Tournament
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class FinishedTournamentPlayerModel
	{
		/// <summary>
		/// The player's final rank in the Tournament
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public long? Rank
		{
			// Nullable so that "no rank" stays distinct from a rank of 0.
			get { return this.rank; }
			set { this.rank = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long? rank;

		/// <summary>
		/// The player's final score in the Tournament
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		public long? Score
		{
			// Null means no recorded score, which is different from a score of zero.
			get { return this.score; }
			set { this.score = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long? score;

		/// <summary>
		/// The prize the player won in this Tournament
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		public List<TournamentCommodity> PrizesWon
		{
			// May be null when the player won nothing.
			get { return this.prizesWon; }
			set { this.prizesWon = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<TournamentCommodity> prizesWon;
	}
}
