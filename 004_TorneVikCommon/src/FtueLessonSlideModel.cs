using ProtoBuf;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common
{
	[ProtoContract]
	[SuppressMessage("Microsoft.Performance", "CA1812")]
	public class FtueLessonSlideModel
	{
		[ProtoMember(1)]
		public string Id { get; set; }
		/// <summary>
		/// Sequence is the slide's intended order.
		/// </summary>
		[ProtoMember(2)]
		public int Sequence { get; set; }
		[ProtoMember(3)]
		public string Title { get; set; }
		[ProtoMember(4)]
		public string Body { get; set; }
		[ProtoMember(5)]
		public string ImageUrl { get; set; }
		/// <summary>
		/// After displaying the lesson slide, this URL (usually resourcing) can be called. The browser is not navigated to this URL.
		/// </summary>
		[ProtoMember(6)]
		public string ActionUrl { get; set; }
	}
}
