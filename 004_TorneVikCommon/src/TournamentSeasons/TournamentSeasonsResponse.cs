using System.Collections.Generic;
using System.Diagnostics;

namespace TorneVik.Common.TournamentSeasons
{
	/// <summary>
	/// Container for tournament season data
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtobufGenericType(typeof(Response<>))]
	public class TournamentSeasonsResponse
	{
		/// <summary>
		/// List of Tournament Seasons that may or may not be currently active
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public List<TournamentSeasonDto> ActiveSeasons
		{
			// The name says active, but the list may hold seasons that are not currently running;
			// filter by the season dates.
			get { return this.activeSeasons; }
			set { this.activeSeasons = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<TournamentSeasonDto> activeSeasons;
	}
}
