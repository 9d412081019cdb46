/*
 * A position in a tower, given as a tier index and a master challenge index.
 */
namespace TorneVik.Dice.Common
{
	using ProtoBuf;

	[ProtoContract]
	public class TowerPositionModel : ITowerPosition
	{
		public TowerPositionModel()
		{
		}

		/// <summary>
		/// Copies both indices from any ITowerPosition; position must not be null.
		/// </summary>
		public TowerPositionModel(ITowerPosition position)
		{
			this.TierIndex = position.TierIndex;
			this.MasterChallengeIndex = position.MasterChallengeIndex;
		}

		[ProtoMember(1)]
		public int TierIndex { get; set; }

		[ProtoMember(2)]
		public int MasterChallengeIndex { get; set; }
	}
}
