/*
 * Holds integer Min and Max score bounds as overridable protobuf members.
 */
using ProtoBuf;

namespace TorneVik.Common
{
	[ProtoContract]
	public class ScoreRange
	{
		[ProtoMember(1)]
		public virtual int Min { get; set; }

		[ProtoMember(2)]
		public virtual int Max { get; set; }
	}
}
