namespace TorneVik.Dice.Common
{
	using ProtoBuf;

	/// <summary>
	/// A TowerInfoModel holds information about a tower and the player's status within it
	/// </summary>
	[ProtoContract]
	public class TowerInfoModel
	{
		/// <summary>
		/// The Tower
		/// </summary>
		[ProtoMember(1)]
		public TowerModel Tower { get; set; }

		/// <summary>
		/// The player's current tower status
		/// </summary>
		[ProtoMember(2)]
		public TowerStatusModel Status { get; set; }
	}
}
