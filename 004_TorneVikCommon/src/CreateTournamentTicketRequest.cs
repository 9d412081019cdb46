using System;
using System.Diagnostics;

namespace TorneVik.Common
{
	/// <summary>
	/// Model for creating a new tournament ticket
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class CreateTournamentTicketRequest
	{
		/// <summary>
		/// The game id to create the ticket in.
		/// This will be used to find the starting commodity and such,
		/// but the ticket can be used on any game
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public int Game
		{
			// Used to find the starting commodity; the ticket itself is not restricted to this
			// game.
			get { return this.game; }
			set { this.game = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int game;

		/// <summary>
		/// Identifier of the tournament type you wish to give the user
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		public string TournamentId
		{
			get { return this.tournamentId; }
			set { this.tournamentId = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string tournamentId;

		/// <summary>
		/// The UserId to make the ticket for.
		/// This should be an internal request, and a null value here will result
		/// in a token-provided UserId as the user being invited.
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		public int? UserId
		{
			// When null, the user from the session token receives the ticket.
			get { return this.userId; }
			set { this.userId = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int? userId;

		/// <summary>
		/// Type of the tournament (ie, Buddies)
		/// </summary>
		[ProtoBuf.ProtoMember(4)]
		public TournamentType? Type
		{
			// Nullable, so leaving it unset sends nothing instead of the enum's zero value.
			get { return this.type; }
			set { this.type = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TournamentType? type;

		/// <summary>
		/// SubType of the tournament (ie, EvenlyMatchedBuddies)
		/// IT ISN'T USED ANYMORE, DO NOT SET
		/// </summary>
		[ProtoBuf.ProtoMember(5)]
		public TournamentSubType? SubType
		{
			// Not used anymore; leave this null.
			get { return this.subType; }
			set { this.subType = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TournamentSubType? subType;

		/// <summary>
		/// The date this tournament will be available for play
		/// </summary>
		[ProtoBuf.ProtoMember(6)]
		public DateTime? Available
		{
			// Null leaves the availability time to the receiver; the value is the date the ticket
			// becomes playable.
			get { return this.available; }
			set { this.available = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime? available;

		/// <summary>
		/// The date this tournament will be advertised in the OTP actions list for game entities
		/// </summary>
		[ProtoBuf.ProtoMember(7)]
		public DateTime? Expiration
		{
			// Despite the name, this is the date the tournament is advertised in the OTP actions
			// list.
			get { return this.expiration; }
			set { this.expiration = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime? expiration;
	}
}
