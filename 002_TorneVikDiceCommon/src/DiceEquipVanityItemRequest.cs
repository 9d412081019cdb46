/*
 * Request that names, by commodity key, the vanity item to equip.
 */
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract()]
    public class DiceEquipVanityItemRequest : Request
    {
        [ProtoBuf.ProtoMember(101)]
        public string CommodityKey { get; set; }
    }
}
