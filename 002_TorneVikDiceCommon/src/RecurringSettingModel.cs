/*
 * Schedule for a recurring event: weekdays, a start time kept as a string, and a length in
 * minutes.
 */
namespace TorneVik.Dice.Common
{
	using System;

	using ProtoBuf;

	[ProtoContract]
	public class RecurringSettingModel
	{
		/// <summary>
		/// This has no ProtoMember attribute, so protobuf does not serialize it.
		/// </summary>
		public DayOfWeek[] WeekdayIndices { get; set; }

		[ProtoMember(2)]
		public string StartTime { get; set; }

		[ProtoMember(3)]
		public int ScheduledMinutes { get; set; }
	}
}
