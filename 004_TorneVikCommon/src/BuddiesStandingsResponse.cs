using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TorneVik.Common
{
	/// <summary>
	/// Model definition for "Buddies Response" overlay from getting top score for a user
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class BuddiesStandingsResponse
	{
		/// <summary>
		/// The top score for this subsystem
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public long? TopScore
		{
			// Null when no one has a score yet.
			get { return this.topScore; }
			set { this.topScore = value; }
		}
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long? topScore;

		/// <summary>
		/// Player with that top score
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		public UserInfo TopPlayer
		{
			get { return this.topPlayer; }
			set { this.topPlayer = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private UserInfo topPlayer;

		/// <summary>
		/// Tournament Prize for placing above the allies
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		public List<CappedTournamentCommodity> BuddyPrizes
		{
			get { return this.buddyPrizes; }
			set { this.buddyPrizes = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<CappedTournamentCommodity> buddyPrizes;

		/// <summary>
		/// Tournament Prize for placing above the allies
		/// </summary>
		[System.Obsolete]
		public long? BuddyPrize
		{
			// Uses only the first prize, preferring its Cap over its Quantity; it yields null when
			// the list is null or empty. For example, Cap null and Quantity 50 gives 50.
			get { return EnumerableExtensions.IsNullOrEmpty(this.BuddyPrizes) ?
				(long?)null :
				(long)(this.BuddyPrizes[0].Cap ?? this.BuddyPrizes[0].Quantity); }
		}
	}
}
