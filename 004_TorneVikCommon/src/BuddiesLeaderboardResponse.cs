using System.Collections.Generic;
using System.Diagnostics;

namespace TorneVik.Common
{
	/// <summary>
	/// Leaderboard model properties
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtobufGenericType(typeof(Response<>))]
	public class BuddiesLeaderboardResponse<T> where T : UserInfo, new()
	{
		/// <summary>
		/// Leaderboard of entries
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public List<LeaderboardEntry<T>> Leaderboard
		{
			// Null when no entries were sent.
			get { return this.leaderboard; }
			set { this.leaderboard = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<LeaderboardEntry<T>> leaderboard;

		/// <summary>
		/// Invite-Her pre-invite response.
		/// Preferably this field would be nullable, but protobuf can't handle generic types that are nullable
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		public List<PlayerEntry> InviteList
		{
			// Kept as a plain list because protobuf cannot handle nullable generic types; an empty
			// or null list means no invites.
			get { return this.inviteList; }
			set { this.inviteList = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<PlayerEntry> inviteList;

		/// <summary>
		/// Optional list of messages to display to the user
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		public List<string> Messages
		{
			get { return this.messages; }
			set { this.messages = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<string> messages;
	}
}
