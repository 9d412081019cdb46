namespace TorneVik.Dice.Common
{
	using System;

	using ProtoBuf;

	/// <summary>
	/// A resurrection option is a tower position that also
	/// holds some extra data such as the cost of the operation in tokens.
	/// </summary>
	[ProtoContract]
	public class ResurrectionOptionModel : TowerPositionModel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ResurrectionOptionModel"/> class.
		/// </summary>
		public ResurrectionOptionModel()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ResurrectionOptionModel"/> class.
		/// </summary>
		public ResurrectionOptionModel(ITowerPosition pos)
			: base(pos)
		{
		}

		/// <summary>
		/// Gets or sets the Cost, in tokens, of the resurrection operation.
		/// </summary>
		[ProtoMember(1)]
		public int Cost { get; set; }

		/// <summary>
		/// Serialized alongside the inherited TierIndex and MasterChallengeIndex, which also use
		/// tags 1 and 2 in the base contract.
		/// </summary>
		[ProtoMember(2)]
		public string CostKey { get; set; }

		/// <summary>
		/// Gets or sets the EntryEndTime
		/// </summary>
		[ProtoMember(3)]
		public DateTime? EntryEndTime { get; set; }

		/// <summary>
		/// Gets or sets the GameEndTime
		/// </summary>
		[ProtoMember(4)]
		public DateTime? GameEndTime { get; set; }
	}
}
