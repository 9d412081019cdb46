using System.Diagnostics;

namespace TorneVik.Common.TournamentSeasons
{
	/// <summary>
	/// A season of a certain tournament
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class TournamentSeasonDto
	{
		/// <summary>
		/// Info about this season, such as dates and name
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public TournamentSeasonInfoDto Season
		{
			get { return this.season; }
			set { this.season = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TournamentSeasonInfoDto season;

		/// <summary>
		/// If this request included the user guid in additional parameters, this field will be populated with that users
		/// stats in this season
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		public TournamentSeasonPlayerDto Player
		{
			// Null unless a user was supplied with the request, so consumers must handle a missing
			// player.
			get { return this.player; }
			set { this.player = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TournamentSeasonPlayerDto player;

		/// <summary>
		/// Stats about this season as a whole
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		public TournamentSeasonCommunityDto Community
		{
			// Null when the sender omitted it.
			get { return this.community; }
			set { this.community = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TournamentSeasonCommunityDto community;
	}
}
