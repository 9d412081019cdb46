/*
 * Protobuf-serialized record describing another player for PvP wagering: ids and names, three
 * picture URL sizes, play timestamps, player type, equipped vanity items, level and flags. It
 * holds values only and has no logic. protobuf-net reads and writes it by the numeric tag on each
 * property, so those tags must stay stable for senders and receivers that already use them.
 */
using ProtoBuf;
using System;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    public class PvPWageringBuddy {
        [ProtoMember(1)]
        public Int32 Id {
            get;
            set;
        }

        [ProtoMember(2)]
        public String Name {
            get;
            set;
        }

        [ProtoMember(3)]
        public String DisplayName {
            get;
            set;
        }

        [ProtoMember(4)]
        public String PictureUrlSmall {
            get;
            set;
        }

        [ProtoMember(5)]
        public String PictureUrlMedium {
            get;
            set;
        }

        [ProtoMember(6)]
        public String PictureUrlLarge {
            get;
            set;
        }

        [ProtoMember(7)]
        public DateTime LastPlayed {
            get;
            set;
        }

        [ProtoMember(8)]
        public DateTime LastPlayedTogether {
            get;
            set;
        }

        [ProtoMember(9)]
        public TorneVik.Common.PlayerType PlayerType {
            get;
            set;
        }

        [ProtoMember(10)]
        public Int32 PvPWageringGamesPlayed {
            get;
            set;
        }

        /// <summary>
        /// Nullable, unlike LastPlayed and LastPlayedTogether, so a missing value can be told apart
        /// from DateTime's default; protobuf-net leaves a null member out of the output.
        /// </summary>
        [ProtoMember(11)]
        public DateTime? LastPvPWageringPlayed {
            get;
            set;
        }

        [ProtoMember(12)]
        public Boolean PvPWageringInvitesEnabled {
            get;
            set;
        }

        /// <summary>
        /// This type from TorneVik.Common is written as a nested message under tag 13.
        /// </summary>
        [ProtoMember(13)]
        public TorneVik.Common.EquippedVanityItems EquippedVanityItems {
            get;
            set;
        }

        [ProtoMember(14)]
        public Int32 Level {
            get;
            set;
        }

        [ProtoMember(15)]
        public Boolean TierUnlocked {
            get;
            set;
        }

        [ProtoMember(16)]
        public Boolean IsFacebookFriend {
            get;
            set;
        }
    }
}
