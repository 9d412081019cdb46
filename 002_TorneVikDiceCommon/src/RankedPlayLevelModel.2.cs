using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    /// <summary>
    /// A named step inside a tier with its prize.
    /// </summary>
    [ProtoContract]
	public class RankedPlayLevelModel
	{
        [ProtoMember(1)]
        public string Name { get; set; }

        [ProtoMember(2)]
        public CommodityAndQuantityModel Prize { get; set; }
    }
}
