/*
 * Do-over configuration with game, turn and free limits plus a per-turn cost table. HasCost checks
 * that the table is complete, and IsFixedCost relies on it to tell whether every turn costs the
 * same.
 */
using System.Linq;
using ProtoBuf;
using TorneVik.Common;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class DoOverConfig
    {
        [ProtoMember(1)]
        public int GameLimit { get; set; }

        [ProtoMember(2)]
        public int TurnLimit { get; set; }

        [ProtoMember(3)]
        public int FreeLimit { get; set; }

        [ProtoMember(4)]
        public DoOverCost[] CostByTurn { get; set; }

        /// <summary>
        /// Returns true when there is no full table. Otherwise every entry must match entry 0 in
        /// both key and amount.
        /// </summary>
        public bool IsFixedCost()
        {
            if (HasCost())
            {
                var commodityKey = CostByTurn[0].CostCommodityKey;
                var cost = CostByTurn[0].Cost;

                return CostByTurn.All(turnCost => turnCost.CostCommodityKey == commodityKey && turnCost.Cost == cost);
            }

            return true;
        }

        public bool HasCost()
        {
            // The table counts only with exactly 13 entries; a null table or one with 12 entries
            // means no cost.
            return CostByTurn != null && CostByTurn.Length == 13;
        }
    }

    [ProtoContract]
    public class DoOverCost
    {
        [ProtoMember(1)]
        public string CostCommodityKey { get; set; }

        [ProtoMember(2)]
        public int Cost { get; set; }
    }
}
