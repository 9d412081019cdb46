/*
 * Holds a suggested user's average score, nullable so it can be left unset.
 */
using ProtoBuf;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
	public class SuggestedUserStatsDto
	{
		[ProtoMember(1)]
		public int? AverageScore { get; set; }
	}
}
