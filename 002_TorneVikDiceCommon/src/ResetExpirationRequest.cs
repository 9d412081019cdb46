namespace TorneVik.Dice.Common
{
	using ProtoBuf;

	/// <summary>
	/// Used to reset the expiration date for the game.
	/// </summary>
	[ProtoContract]
	public class ResetExpirationRequest : MutateGameRequest
	{
		/// <summary>
		/// Gets or sets a value indicating whether to maintain the position.
		/// </summary>
		[ProtoMember(101)]
		public bool MaintainPosition { get; set; }
	}
}
