/*
 * Protobuf model of a player's scores, statistics, awards and type, with virtual members that
 * subclasses can override.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ProtoBuf;

namespace TorneVik.Common
{
	[ProtoContract]
	[SuppressMessage("Microsoft.Performance", "CA1812")]
	public class PlayerStateBase
	{
		[ProtoMember(1)] public virtual int UserId { get; set; }
		[ProtoMember(2)] public virtual int Score { get; set; }
		[ProtoMember(3)] public virtual int? ScoreForAward { get; set; }
		[ProtoMember(4)] public virtual Boolean HasHiddenGame { get; set; }
		[ProtoMember(5)] public virtual DateTime? LastNudgeDate { get; set; }
		[ProtoMember(6)] public virtual List<int> Scores { get; set; }
		[ProtoMember(7)] public virtual List<CustomStatistic> CustomStatistics { get; set; }
		[ProtoMember(8)] public virtual List<CommodityCredit> Awards { get; set; }
		[ProtoMember(9)] public virtual PlayerType PlayerType { get; set; }

		/// <summary>
		/// Sets the three list properties to empty lists so they are not null after construction.
		/// </summary>
		public PlayerStateBase()
		{
			Awards = new List<CommodityCredit>();
			Scores = new List<int>();
			CustomStatistics = new List<CustomStatistic>();
		}

		/// <summary>
		/// Builds a new base-class instance, even when called on a subclass that does not override
		/// it, copying only UserId, Score, HasHiddenGame, Awards and PlayerType. ScoreForAward and
		/// LastNudgeDate come back null, and Scores and CustomStatistics are fresh empty lists.
		/// Awards is the same list object as the source's, so a change to one shows in the other.
		/// </summary>
		public virtual PlayerStateBase GetDataForList()
		{
			return new PlayerStateBase
			{
				UserId = UserId,
				Score = Score,
				HasHiddenGame = HasHiddenGame,
				Awards = Awards,
				PlayerType = PlayerType
			};
		}
	}
}
