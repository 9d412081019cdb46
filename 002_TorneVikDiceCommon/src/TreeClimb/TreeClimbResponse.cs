/*
 * Response carrying a list of TreeClimbDto objects.
 */
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common.TreeClimb
{
    [ProtoContract]
    [ProtobufGenericType(typeof(Response<TreeClimbResponse>))]
    public class TreeClimbResponse
    {
        [ProtoMember(1)]
        public List<TreeClimbDto> Trees { get; set; }

        /// <summary>
        /// protobuf-net runs this constructor before reading, so Trees is an empty list, not null,
        /// when no trees arrive.
        /// </summary>
        public TreeClimbResponse()
        {
            this.Trees = new List<TreeClimbDto>();
        }

        
    }
}
