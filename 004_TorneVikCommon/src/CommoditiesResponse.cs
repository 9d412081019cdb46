/*
 * Protobuf contract holding a list of commodity summaries, with Response<> named as its generic
 * wrapper type.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
	[ProtoContract]
	[ProtobufGenericType(typeof(Response<>))]
	public class CommoditiesResponse
	{
		[ProtoMember(1)]
		public List<BasicCommodityInfo> Commodities { get; set; }
	}
}
