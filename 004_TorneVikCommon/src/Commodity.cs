/*
 * Describes a commodity as a protobuf contract with tagged fields 1 through 16, plus helpers that
 * read those fields. The helpers test whether the commodity maps to an enum value, has a cap, can
 * raise its cap, or recharges. CommodityCredit copies its identity fields when a credit is built.
 */
using System;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class Commodity
    {
        [ProtoMember(1)] public virtual int Id { get; set; }
        [ProtoMember(2)] public virtual string Name { get; set; }
        [ProtoMember(3)] public virtual string PluralName { get; set; }
        [ProtoMember(4)] public virtual int CategoryId { get; set; }
        [ProtoMember(5)] public virtual bool IsExternal { get; set; }
        [ProtoMember(6)] public virtual string MappedType { get; set; }
        [ProtoMember(7)] public virtual int? MappedValue { get; set; }
        [ProtoMember(8)] public virtual string Key { get; set; }
        [ProtoMember(9)] public virtual int? Cap { get; set; }
        [ProtoMember(10)] public virtual int? RechargeAmount { get; set; }
        [ProtoMember(11)] public virtual TimeSpan? RechargeTime { get; set; }
        [ProtoMember(12)] public virtual string Metadata { get; set; }
        [ProtoMember(13)] public virtual bool System { get; set; }
        [ProtoMember(14)] public virtual bool Active { get; set; }
        [ProtoMember(15)] public virtual bool Consumable { get; set; }
        [ProtoMember(16)] public virtual int? CapIncreaseCommodityId { get; set; }

        /// <summary>
        /// Both parts must match: MappedType against the enum's full type name, and MappedValue
        /// against the enum's integer value. A null MappedValue never equals that integer, so the
        /// method returns false.
        /// </summary>
        public bool IsMappedTo(Enum e) => MappedType == e.GetType().ToString() && MappedValue == Convert.ToInt32(e);
        public virtual bool IsCapped() => Cap != null;
        public bool CapCanIncrease() => CapIncreaseCommodityId != null;
        /// <summary>
        /// All three values must be set and non-zero; a Cap of 0, for example, makes the commodity
        /// non-rechargeable even with an amount and time set.
        /// </summary>
        public virtual bool IsRechargeable() => (RechargeAmount != null && RechargeAmount != 0 &&
                                                 RechargeTime != null && RechargeTime.Value != TimeSpan.Zero &&
                                                 Cap != null && Cap != 0);

        [Obsolete("Don't use this")]
        public bool IsConsumable => (Key != null && Key.In("Coins", "BonusRoll", "Energy", "Stars", "TournamentToken")) || Consumable;
    }
}
