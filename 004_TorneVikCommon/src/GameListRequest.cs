/*
 * Protobuf request carrying a user id, the game id and version pairs the caller already has, and a
 * message-count flag.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

namespace TorneVik.Common
{
	[ProtoContract]
	[SuppressMessage("Microsoft.Performance", "CA1812")]
	public class GameListRequest : Request
	{
		[ProtoMember(1)] public int UserId { get; set; }

		[ProtoMember(2)] public List<GameVersionDto> ExistingGames { get; set; }

		[ProtoMember(3)] public bool IncludeMessageCounts { get; set; }

		/// <summary>
		/// Starts ExistingGames as an empty list so it is not null after construction.
		/// </summary>
		public GameListRequest()
		{
			ExistingGames = new List<GameVersionDto>();
		}
	}
}
