/*
 * Response holding only reward line items; with no initializer, an empty list deserializes as
 * null.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;


namespace TorneVik.Dice.Common.TreeClimb
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<TreeClimbRewardResponse>))]
    public class TreeClimbRewardResponse
    {
        [ProtoMember(1)]
        public List<LineItemAdjustmentDto> Rewards { get; set; }
    }
}
