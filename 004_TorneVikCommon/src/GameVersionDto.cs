/*
 * Pairs a game id with an unsigned 64-bit version number for protobuf transfer.
 */
using ProtoBuf;

namespace TorneVik.Common
{
	[ProtoContract]
	public class GameVersionDto
	{
		[ProtoMember(1)] public string GameId { get; set; }

		[ProtoMember(2)] public ulong Version { get; set; }
	}
}
