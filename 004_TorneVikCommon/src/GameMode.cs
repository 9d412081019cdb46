/*
 * Defines the protobuf-serialized game modes and an extension method that marks some of them as
 * single-player.
 */
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

namespace TorneVik.Common
{
	[ProtoContract]
	[SuppressMessage("Microsoft.Design", "CA1027")]
	public enum GameMode
	{
		[ProtoEnum] None = 0,
		[ProtoEnum] Casual = 1,
		[ProtoEnum] Tournament = 2,
		[ProtoEnum] SitAndGo = 3,
		[ProtoEnum] Weekly = 4,
		[ProtoEnum]	Control = 5,
		[ProtoEnum]	TreeClimb = 6,
		[ProtoEnum]	Deprecated1 = 7,
	}

	public static class GameModeExtensions
	{
		/// <summary>
		/// Returns true only for Tournament, SitAndGo and TreeClimb; None, Casual, Weekly, Control,
		/// Deprecated1 and any undefined value return false.
		/// </summary>
		public static bool IsSinglePlayer(this GameMode value)
		{
			switch (value)
			{
				case GameMode.Tournament:
				case GameMode.SitAndGo:
				case GameMode.TreeClimb:
					return true;
				default:
					return false;
			}
		}
	}
}
