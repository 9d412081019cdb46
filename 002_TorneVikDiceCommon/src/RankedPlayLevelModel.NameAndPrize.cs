/*
 * Adds a level's display name and its prize as protobuf fields 2 and 3 of the partial
 * RankedPlayLevelModel.
 */
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
	public partial class RankedPlayLevelModel
	{
        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public CommodityAndQuantityModel Prize { get; set; }
    }
}
