using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TorneVik.Common.TournamentSeasons
{
	/// <summary>
	/// Info about a single season
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class TournamentSeasonInfoDto
	{
		/// <summary>
		/// User facing name of this season
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string name;

		/// <summary>
		/// Subtitle field for use by client
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		public string Subtitle
		{
			get { return this.subtitle; }
			set { this.subtitle = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string subtitle;

		/// <summary>
		/// Key name of this season
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		public string SeasonKey
		{
			get { return this.seasonKey; }
			set { this.seasonKey = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string seasonKey;

		/// <summary>
		/// Date this season begins
		/// </summary>
		[ProtoBuf.ProtoMember(4)]
		public DateTime StartDate
		{
			// DateTime carries its Kind only partially through protobuf-net, so senders and
			// readers should agree on UTC.
			get { return this.startDate; }
			set { this.startDate = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime startDate;

		/// <summary>
		/// Date this season ends.
		/// </summary>
		[ProtoBuf.ProtoMember(5)]
		public DateTime EndDate
		{
			// Assumed to be no earlier than StartDate, but nothing in this class enforces that.
			get { return this.endDate; }
			set { this.endDate = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime endDate;

		/// <summary>
		/// Everyone's entry is tracked in this season and will be tallied toward rewards on season end
		/// </summary>
		[ProtoBuf.ProtoMember(6)]
		public string TrackedCommodityKey
		{
			// Names the commodity whose entries are tallied toward the end-of-season rewards.
			get { return this.trackedCommodityKey; }
			set { this.trackedCommodityKey = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string trackedCommodityKey;

		/// <summary>
		/// List of rewards for various ranks
		/// </summary>
		[ProtoBuf.ProtoMember(7)]
		public List<RankRewardModel> RankRewards
		{
			// Null rather than empty when no rewards were sent.
			get { return this.rankRewards; }
			set { this.rankRewards = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<RankRewardModel> rankRewards;
	}
}
