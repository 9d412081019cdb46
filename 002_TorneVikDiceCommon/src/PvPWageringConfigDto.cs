/*
 * Protobuf-serialized settings record for the PvP wagering lobby: enable flags, title text, the
 * user's status, invite and free-entry flags, a cooldown in days and a buddy record for the free
 * entry. PvPWageringConfigResponse carries it under tag 1.
 */
using ProtoBuf;
using System;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    public class PvPWageringConfigDto {
        [ProtoMember(1)]
        public Boolean LobbyEnabled {
            get;
            set;
        }

        [ProtoMember(2)]
        public String LobbyTitle {
            get;
            set;
        }

        [ProtoMember(3)]
        public String LobbySubtitle {
            get;
            set;
        }

        [ProtoMember(4)]
        public TorneVik.Dice.Common.PvPWageringUserStatus UserStatus {
            get;
            set;
        }

        [ProtoMember(5)]
        public Boolean BuddyMatchingEnabled {
            get;
            set;
        }

        [ProtoMember(6)]
        public Boolean FreeEntryAvailable {
            get;
            set;
        }

        [ProtoMember(7)]
        public Boolean DailyInviteCapReached {
            get;
            set;
        }

        /// <summary>
        /// A count of whole days as an Int32; the record checks no range, so zero or negative
        /// values pass through unchanged.
        /// </summary>
        [ProtoMember(8)]
        public Int32 CounterChallengeDeclinedCooldownDays {
            get;
            set;
        }

        [ProtoMember(9)]
        public TorneVik.Dice.Common.PvPWageringBuddy FreeEntryBot {
            get;
            set;
        }
    }
}
