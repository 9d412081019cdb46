/*
 * Protobuf record for a suggested user, holding identity, pictures in four sizes, login, presence
 * and time-zone data, social and invite fields, stats, star level, vanity items, behaviors and
 * incentives. The class also acts as an IEqualityComparer over its own type that matches users by
 * Id alone, so a set or Distinct call given an instance treats two suggestions with the same Id as
 * one user, whatever their other fields hold.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TorneVik.Common;
using TorneVik.Common.PrizeBoxes;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
    public class SuggestedUser : IEqualityComparer<SuggestedUser>
    {
        [ProtoMember(1)]
        public int Id { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public string PictureSmall { get; set; }

        [ProtoMember(4)]
        public string PictureMedium { get; set; }

        [ProtoMember(5)]
        public string PictureLarge { get; set; }

        [ProtoMember(6)]
        public string PictureExtraLarge { get; set; }

        [ProtoMember(7)]
        public DateTime? LastLoginDate { get; set; }

        [ProtoMember(8)]
        public string DisplayName { get; set; }

        [ProtoMember(9)]
        public SuggestedUserType Type { get; set; }

        [ProtoMember(10)]
        public string FacebookUserId { get; set; }

        [ProtoMember(11)]
        public string FbSource { get; set; }

        [ProtoMember(12)]
        public string InviteToken { get; set; }

        [ProtoMember(13)]
        public bool Nearby { get; set; }

        [ProtoMember(14)]
        public TimeSpan? UtcOffset { get; set; }

        /// <summary>
        /// Tag 20 sits out of order; protobuf matches fields by tag number, not by declaration
        /// position, so this line's place in the class does not affect the wire format.
        /// </summary>
        [ProtoMember(20)]
        public SuggestedUserStatsDto Stats { get; set; }

        [ProtoMember(15)]
        public int StarLevel { get; set; }

        [ProtoMember(16)]
        public EquippedVanityItems EquippedVanityItems { get; set; }

        [ProtoMember(17)]
        public List<UserBehaviorDto> Behaviors { get; set; }

        [ProtoMember(18)]
        public IncentiveModel[] Incentives { get; set; }

        [ProtoMember(19)]
        public TorneVik.Common.Presence.PresenceDto Presence { get; set; }

        #region Implementation of IEqualityComparer<SuggestedUser>
        public bool Equals(SuggestedUser x, SuggestedUser y)
        {
            // Users with Id 7 and different names compare equal; x and y are dereferenced
            // directly, so a null argument throws.
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(SuggestedUser obj)
        {
            // Hashes Id alone, consistent with Equals, so users judged equal always share a hash
            // code.
            return obj.Id.GetHashCode();
        }
        #endregion
    }
}
