namespace TorneVik.Dice.Common
{
	using ProtoBuf;

	/// <summary>
	/// Undoes a Roll Reroll request
	/// </summary>
	[ProtoContract]
	public class RewindGameRequest : MutateGameRequest
	{
	}
}
