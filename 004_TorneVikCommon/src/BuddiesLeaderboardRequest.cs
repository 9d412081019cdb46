using System.Diagnostics;

namespace TorneVik.Common
{
	/// <summary>
	/// Request model for BuddiesLeaderboard calls
	/// </summary>
	public class BuddiesLeaderboardRequest
	{
		/// <summary>
		/// Subsystem for which to request the leaderboard
		/// </summary>
		public string LeaderboardId
		{
			// This class has no ProtoContract, so it is not serialized with protobuf like the
			// other models.
			get { return this.leaderboardId; }
			set { this.leaderboardId = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string leaderboardId;

		/// <summary>
		/// The UserId for whom this request is being made.
		/// May be null in the case of guests.
		/// </summary>
		public int? UserId
		{
			// Null for guests; code using it must not assume a value.
			get { return this.userId; }
			set { this.userId = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int? userId;

		/// <summary>
		/// The UserId that was used to make the original request, and that the session token will match
		/// This is used to compare overridden users to the token to make sure it is a FLO user.
		/// If this does not match the token, and an overridden UserId was provided, then the Leaderboards Command will fail out.
		/// </summary>
		public int? SessionTokenUserId
		{
			// If UserId differs from this and an override was given, the leaderboard command
			// fails.
			get { return this.sessionTokenUserId; }
			set { this.sessionTokenUserId = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int? sessionTokenUserId;

		/// <summary>
		/// Identifier for the tournament individual you want to request.
		/// This is used for session playthrough (aka ROAR) leaderboards, and may be used elsewhere in the future
		/// </summary>
		public string TournamentId
		{
			get { return this.tournamentId; }
			set { this.tournamentId = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string tournamentId;
	}
}
