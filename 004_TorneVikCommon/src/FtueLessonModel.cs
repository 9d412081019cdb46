using ProtoBuf;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common
{
	[ProtoContract]
	[SuppressMessage("Microsoft.Performance", "CA1812")]
	public class FtueLessonModel
	{
		[ProtoMember(1)]
		public string Id { get; set; }
		[ProtoMember(2)]
		public string Name { get; set; }
		[ProtoMember(3)]
		public ScreenTrigger ScreenTrigger { get; set; }
		[ProtoMember(4)]
		public int Priority { get; set; }
		/// <summary>
		/// MinPlayerLevel and MaxDaysSinceInstall are plain ints with no range check here.
		/// </summary>
		[ProtoMember(5)]
		public int MinPlayerLevel { get; set; }
		[ProtoMember(6)]
		public int MaxDaysSinceInstall { get; set; }
		/// <summary>
		/// This image will be displayed for the lesson before showing the lesson slides
		/// </summary>
		[ProtoMember(7)]
		public string IntroImageUrl { get; set; }
		/// <summary>
		/// Clients earlier than the stated version will ignore this lesson
		/// </summary>
		[ProtoMember(8)]
		public string MinClientVersion { get; set; }

		/// <summary>
		/// Slides are ordered by FtueLessonSlideModel.Sequence, not by their list position.
		/// </summary>
		[ProtoMember(9)]
		public List<FtueLessonSlideModel> Slides { get; set; }
	};
}
