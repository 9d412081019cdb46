/*
 * Protobuf-serialized description of one wagering tier: its key and name, a minimum bonus roll,
 * the wager, three reward adjustments for a win, loss and tie, and unlock data.
 */
using ProtoBuf;
using System;
using TorneVik.Dice.Common;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    public class PvPWageringTierDto {
        [ProtoMember(1)]
        public String TierKey {
            get;
            set;
        }

        [ProtoMember(2)]
        public String TierName {
            get;
            set;
        }

        [ProtoMember(3)]
        public Int32 MinBonusRoll {
            get;
            set;
        }

        /// <summary>
        /// Tag 4 is skipped here; giving it to a new member would let data written under that tag
        /// decode into the wrong field.
        /// </summary>
        [ProtoMember(5)]
        public TorneVik.Common.InventoryAdjustmentDto Wager {
            get;
            set;
        }

        [ProtoMember(6)]
        public TorneVik.Common.InventoryAdjustmentDto WinnerRewards {
            get;
            set;
        }

        [ProtoMember(7)]
        public TorneVik.Common.InventoryAdjustmentDto LoserRewards {
            get;
            set;
        }

        [ProtoMember(8)]
        public TorneVik.Common.InventoryAdjustmentDto TieRewards {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so null can mark an unlock state that was not sent, as distinct from false.
        /// </summary>
        [ProtoMember(9)]
        public Boolean? TierUnlocked {
            get;
            set;
        }

        [ProtoMember(10)]
        public Int32 RequiredXpLevel {
            get;
            set;
        }
    }
}
