/*
 * Response listing suggested users plus an optional next-refresh time, tagged with the generic
 * Response<> type.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
	[ProtobufGenericType(typeof(Response<>))]
	public class SuggestedUsersResponse
	{
		public SuggestedUsersResponse()
		{
			// A freshly constructed response starts with an empty list rather than null.
			SuggestedUsers = new List<SuggestedUser>();
		}

		[ProtoMember(1)]
		public List<SuggestedUser> SuggestedUsers { get; set; }

        [ProtoMember(2)]
        public DateTime? NextRefresh { get; set; }
    }
}
