using System.Collections.Generic;
using System.Diagnostics;

namespace TorneVik.Common
{
	/// <summary>
	/// Metadata describing a Sit & Go tier
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class SitAndGoTierMetadataModel
	{
		/// <summary>
		/// Unique ID for the tier
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public int TierId
		{
			// Protobuf field 1; the member numbers, not the property names, identify fields on the
			// wire, so renumbering breaks older clients.
			get { return this.tierId; }
			set { this.tierId = value; }
		}

		/// <summary>
		/// The backing field is hidden from the debugger so only the property shows; the same
		/// pattern repeats for every field here.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int tierId;

		/// <summary>
		/// Name of the tier
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		public string TierName
		{
			get { return this.tierName; }
			set { this.tierName = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string tierName;

		/// <summary>
		/// User-facing description of the tier
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		public string TierDescription
		{
			get { return this.tierDescription; }
			set { this.tierDescription = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string tierDescription;

		/// <summary>
		/// The commodity key required to play a Sit & Go entry in this tier
		/// </summary>
		[ProtoBuf.ProtoMember(4)]
		public string EntryCommodityKey
		{
			get { return this.entryCommodityKey; }
			// Paired with EntryCommodityQuantity; a key without a quantity describes no usable
			// entry cost.
			set { this.entryCommodityKey = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string entryCommodityKey;

		/// <summary>
		/// The number of commodities required to play a Sit & Go entry in this tier
		/// </summary>
		[ProtoBuf.ProtoMember(5)]
		public int EntryCommodityQuantity
		{
			get { return this.entryCommodityQuantity; }
			// A plain int defaults to 0 when the field is absent on the wire, so a missing value
			// reads the same as a cost of zero.
			set { this.entryCommodityQuantity = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int entryCommodityQuantity;

		/// <summary>
		/// Number of free entries per day for this tier
		/// </summary>
		[ProtoBuf.ProtoMember(6)]
		public int NumFreeEntries
		{
			get { return this.numFreeEntries; }
			// When the field is omitted it deserializes as 0, which is indistinguishable from a
			// tier with no free entries.
			set { this.numFreeEntries = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int numFreeEntries;

		/// <summary>
		/// Maximum number of players
		/// </summary>
		[ProtoBuf.ProtoMember(7)]
		public int MaxPlayers
		{
			get { return this.maxPlayers; }
			set { this.maxPlayers = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int maxPlayers;

		/// <summary>
		/// The maximum length of this event in minutes
		/// </summary>
		[ProtoBuf.ProtoMember(8)]
		public int MaxDurationMinutes
		{
			get { return this.maxDurationMinutes; }
			set { this.maxDurationMinutes = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int maxDurationMinutes;

		/// <summary>
		/// URL for the tier icon image
		/// </summary>
		[ProtoBuf.ProtoMember(9)]
		public string TierIconUrl
		{
			get { return this.tierIconUrl; }
			set { this.tierIconUrl = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string tierIconUrl;

		/// <summary>
		/// List of rewards for various ranks
		/// </summary>
		[ProtoBuf.ProtoMember(10)]
		public List<SitAndGoRankReward> RankRewards
		{
			get { return this.rankRewards; }
			// May be null after deserialization when the list was empty or absent, since protobuf
			// writes nothing for an empty list.
			set { this.rankRewards = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private List<SitAndGoRankReward> rankRewards;
	}
}
