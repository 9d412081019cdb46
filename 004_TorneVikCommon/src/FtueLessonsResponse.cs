/*
 * Carries a protobuf-serialized list of FtueLessonModel lessons and is tagged with
 * ProtobufGenericType referring to Response<>.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TorneVik.Common
{
	[ProtoContract]
	[SuppressMessage("Microsoft.Performance", "CA1812")]
	[ProtobufGenericType(typeof(Response<>))]
	public class FtueLessonsResponse
	{
		[ProtoMember(1)] public List<FtueLessonModel> Lessons { get; set; }
	}
}
