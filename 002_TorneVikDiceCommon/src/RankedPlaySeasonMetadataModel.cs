/*
 * Protobuf-serialized season description: name and key, start and end dates, a forfeit time in
 * minutes, an optional cap on open games, display fields and an array of tiers. It implements
 * IPublishable by reporting SeasonKey as its identifier.
 */
using ProtoBuf;
using System;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    public partial class RankedPlaySeasonMetadataModel : IPublishable {
        [ProtoMember(1)]
        public String Name {
            get;
            set;
        }

        [ProtoMember(2)]
        public String SeasonKey {
            get;
            set;
        }

        [ProtoMember(3)]
        public DateTime StartDate {
            get;
            set;
        }

        [ProtoMember(4)]
        public DateTime EndDate {
            get;
            set;
        }

        [ProtoMember(5)]
        public Int32 ForfeitTimeMinutes {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so an absent cap can be told apart from zero.
        /// </summary>
        [ProtoMember(6)]
        public Int32? MaxOpenGames {
            get;
            set;
        }

        [ProtoMember(7)]
        public String TopRankFrameCommodityKey {
            get;
            set;
        }

        [ProtoMember(8)]
        public String BackgroundImageUrl {
            get;
            set;
        }

        [ProtoMember(9)]
        public String BannerSubtitle {
            get;
            set;
        }

        [ProtoMember(10)]
        public TorneVik.Dice.Common.RankedPlayTierModel[] Tiers {
            get;
            set;
        }

        /// <summary>
        /// Returns SeasonKey unchanged, so two seasons with the same key share one identifier, and
        /// a null key gives null.
        /// </summary>
        public String GetPublishableId() {
            return SeasonKey;
        }
    }
}
