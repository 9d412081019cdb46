using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TorneVik.Common
{
	/// <summary>
	/// Leaderboard model properties
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtobufGenericType(typeof(Response<>))]
	public class BuddiesLeaderboardUserInfoResponse
	{
		/// <summary>
		/// Leaderboard of entries
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public List<LeaderboardUserInfoEntry> Leaderboard
		{
			get { return this.leaderboard; }
			set { this.leaderboard = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<LeaderboardUserInfoEntry> leaderboard;

		/// <summary>
		/// Invite-Her pre-invite response.
		/// Preferably this field would be nullable, but protobuf can't handle generic types that are nullable
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		public List<PlayerEntry> InviteList
		{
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

		/// <summary>
		/// Parameterless constructor, required by the serializer.
		/// </summary>
		public BuddiesLeaderboardUserInfoResponse() { }

		/// <summary>
		/// Copies from the generic response into the non-generic form; r and r.Leaderboard must not
		/// be null, or this throws.
		/// </summary>
		public BuddiesLeaderboardUserInfoResponse(BuddiesLeaderboardResponse<UserInfo> r)
		{
			// The Messages and InviteList lists are shared with r rather than copied, so changing
			// one changes both.
			this.Messages = r.Messages;
			this.InviteList = r.InviteList;
			// Sized up front to the source count; the entries keep the same order as the source.
			this.Leaderboard = new List<LeaderboardUserInfoEntry>(r.Leaderboard.Count);
			foreach (LeaderboardEntry<UserInfo> item in r.Leaderboard)
			{
				this.Leaderboard.Add(new LeaderboardUserInfoEntry
				{
					UserId = item.UserId,
					Rank = item.Rank,
					DisplayRank = item.DisplayRank,
					Score = item.Score,
					Player = item.Player
				});
			}
		}
	}
}
