/*
 * Tracks do-over use within one game as per-turn counters, with 13 slots each for paid uses, free
 * uses, bonus rolls used and bonus rolls spent. Limits are copied from a config at construction,
 * and totals are summed across turns when asked for. DoOverStatusModel is a separate serialized
 * snapshot of cost and availability counts.
 */
using System.Linq;
using ProtoBuf;

namespace TorneVik.Dice.Common {
	[ProtoContract]
	public class DoOverState {
        /// <summary>
        /// config must be non-null. The paid and free arrays are zero-filled here, and the bonus
        /// arrays come from InitBonusRollTracking because they are still null at this point.
        /// </summary>
        public DoOverState(DoOverConfig config)
        {
            this.GameLimit = config.GameLimit;
            this.TurnLimit = config.TurnLimit;
            this.FreeLimit = config.FreeLimit;
            this.PaidUsedByTurn = Enumerable.Range(0, 13).Select(i => 0).ToArray();
            this.FreeUsedByTurn = Enumerable.Range(0, 13).Select(i => 0).ToArray();
            this.InitBonusRollTracking();
        }

		[ProtoMember(1)]
		public int GameLimit { get; set; }
		[ProtoMember(2)]
		public int TurnLimit { get; set; }
        [ProtoMember(3)]
        public int FreeLimit { get; set; }
        [ProtoMember(4)]
        public int[] PaidUsedByTurn { get; set; }
        [ProtoMember(5)]
        public int[] FreeUsedByTurn { get; set; }
        [ProtoMember(6)]
        public int[] BonusRollsUsedByTurn { get; set; }
        [ProtoMember(7)]
        public int[] BonusRollsSpentByTurn { get; set; }
        [ProtoMember(8)]
        public int GlobalFreeUsed { get; set; }

        
        public int GetNumberUsed()
        {
            return this.GetPaidUsed() + this.GetFreeUsed();
        }

        
        public int GetFreeUsed()
        {
            return this.FreeUsedByTurn.Sum();
        }

        
        public int GetPaidUsed()
        {
            return this.PaidUsedByTurn.Sum();
        }

        
        /// <summary>
        /// Bounds are checked against PaidUsedByTurn only, so FreeUsedByTurn must have at least as
        /// many slots. A turn of 13 or -1 yields 0 rather than throwing.
        /// </summary>
        public int GetUsedOnTurn(int turn)
        {
            if (turn < 0 || turn >= this.PaidUsedByTurn.Length)
            {
                return 0;
            }

            return this.PaidUsedByTurn[turn] + this.FreeUsedByTurn[turn];
        }

        
        /// <summary>
        /// Compares the free limit with free uses summed over all turns; GlobalFreeUsed is not
        /// counted. Example: FreeLimit 2 with one free use on turn 3 and one on turn 7 gives 2 - 2
        /// = 0, so the result is false.
        /// </summary>
        public bool HasFree()
        {
            return this.FreeLimit - this.GetFreeUsed() > 0;
        }

        /// <summary>
        /// Only null arrays are replaced, so calling this again on a state whose bonus arrays are
        /// already filled keeps their counts.
        /// </summary>
        public void InitBonusRollTracking()
        {
            if (this.BonusRollsUsedByTurn == null)
            {
                this.BonusRollsUsedByTurn = Enumerable.Range(0, 13).Select(i => 0).ToArray();
            }

            if (this.BonusRollsSpentByTurn == null)
            {
                this.BonusRollsSpentByTurn = Enumerable.Range(0, 13).Select(i => 0).ToArray();
            }
        }
	}

	[ProtoContract]
    public class DoOverStatusModel
    {
        [ProtoMember(1)]
        public string CostCommodityCategoryKey { get; set; }

        [ProtoMember(2)]
        public string CostCommodityKey { get; set; }

        [ProtoMember(3)]
        public int Cost { get; set; }

        [ProtoMember(4)]
        public int NumberAvailable { get; set; }

        [ProtoMember(5)]
        public int FreeNumberAvailable { get; set; }

        [ProtoMember(6)]
        public int NumberRemainingInGame { get; set; }

        [ProtoMember(7)]
        public bool HasGlobalFreeDoOver { get; set; }
    }
}
