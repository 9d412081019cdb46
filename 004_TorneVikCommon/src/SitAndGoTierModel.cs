using System.Diagnostics;

namespace TorneVik.Common
{
	/// <summary>
	/// Describes user and tier usage for Sit & Go
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class SitAndGoTierModel
	{
		/// <summary>
		/// Metadata for this tier
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public SitAndGoTierMetadataModel TierMetadata
		{
			// Null when the sender omitted the metadata; callers should check before reading tier
			// fields.
			get { return this.tierMetadata; }
			set { this.tierMetadata = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SitAndGoTierMetadataModel tierMetadata;

		/// <summary>
		/// The current average point total of Sit & Go events in this tier
		/// </summary>
		[ProtoBuf.ProtoMember(2)]
		public long AverageScore
		{
			// Stored as long, unlike the int score fields elsewhere, so assigning it to an int can
			// overflow.
			get { return this.averageScore; }
			set { this.averageScore = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private long averageScore;

		/// <summary>
		/// The number of entries a user has played today
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		public int NumUserEntriesToday
		{
			get { return this.numUserEntriesToday; }
			// Per-user value, compared with the tier's NumFreeEntries to decide whether the next
			// entry is free.
			set { this.numUserEntriesToday = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int numUserEntriesToday;

		/// <summary>
		/// Commodity Key required for the next entry in this tier
		/// </summary>
		[ProtoBuf.ProtoMember(4)]
		public string NextEntryCommodityKey
		{
			get { return this.nextEntryCommodityKey; }
			// This may differ from the tier's EntryCommodityKey; for example, it can differ once
			// the free entries are used up.
			set { this.nextEntryCommodityKey = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string nextEntryCommodityKey;

		/// <summary>
		/// Amount of commodities required for the next entry into this tier
		/// </summary>
		[ProtoBuf.ProtoMember(5)]
		public int NextEntryCommodityQuantity
		{
			get { return this.nextEntryCommodityQuantity; }
			set { this.nextEntryCommodityQuantity = value; }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int nextEntryCommodityQuantity;
	}
}
