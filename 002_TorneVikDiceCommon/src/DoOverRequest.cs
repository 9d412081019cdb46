/*
 * Request for a do-over that reports how many bonus rolls were spent.
 */
using TorneVik.Common;
using ProtoBuf;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class DoOverRequest : Request
    {
        [ProtoMember(1)]
        public int BonusRollsSpent { get; set; }
    }
}
