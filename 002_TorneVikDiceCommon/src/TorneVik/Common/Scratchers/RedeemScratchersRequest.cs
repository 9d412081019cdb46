/*
 * Request naming the scratchers to redeem by their string ids, sent in protobuf field 1.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common.Scratchers
{
    [ProtoContract]
    public class RedeemScratchersRequest : Request
    {
        public RedeemScratchersRequest()
        {
        }

        [ProtoMember(1)]
        public List<string> Ids { get; set; }
    }
}
