/*
 * Represents a quantity of one commodity granted to someone, as a protobuf contract. Its
 * constructors fill the commodity's identity fields from a Commodity and a category key through
 * PopulateInformationFrom, and only the three-argument constructor also sets Quantity. FormatName
 * and ToString turn the credit into display text. Metadata carries no ProtoMember attribute, so
 * protobuf-net does not serialize it, and it is empty after a round trip.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace TorneVik.Common
{
    [ProtoContract]
    public class CommodityCredit : ICommodityCredit
    {
        public CommodityCredit() { }
        
        /// <summary>
        /// Reads category.Key directly, so a null category throws NullReferenceException.
        /// </summary>
        public CommodityCredit(Commodity commodity, CommodityCategory category)
        {
            PopulateInformationFrom(commodity, category.Key);
        }

        public CommodityCredit(Commodity commodity, string categoryKey)
        {
            PopulateInformationFrom(commodity, categoryKey);
        }
        
        public CommodityCredit(Commodity commodity, CommodityCategory category, int quantity)
        {
            // Quantity is set after population; the other constructors leave it at 0.
            PopulateInformationFrom(commodity, category.Key);
            Quantity = quantity;
        }

        [ProtoMember(1)] public CommodityItemType ItemType { get; set; }
        [ProtoMember(3)] public int Quantity { get; set; }
        [ProtoMember(4)] public int CommodityId { get; set; }
        [ProtoMember(5)] public int? MappedValue { get; set; }
        [ProtoMember(6)] public string MappedType { get; set; }
        [ProtoMember(7)] public string CommodityKey { get; set; }
        [ProtoMember(8)] public string CategoryKey { get; set; }
        [ProtoMember(9)] public int CommodityCategoryId { get; set; }
        [ProtoMember(10)] public string CommodityCategoryName { get; set; }
        [ProtoMember(11)] public string Name { get; set; }
        [ProtoMember(12)] public string PluralName { get; set; }
        public Dictionary<string, object> Metadata { get; set; }
        /// <summary>
        /// None of the constructors set this; it stays false unless assigned.
        /// </summary>
        [ProtoMember(14)] public bool IsConsumable { get; set; }

        [Obsolete("Use ItemType instead")]
        public CommodityItemType IncentiviaztionType => ItemType;
        
        public string FormatName()
        {
            // Picks the plural form for any quantity other than 1, including 0. For Quantity 3,
            // Name "Coin" and PluralName "Coins", it returns "3 Coins". For Quantity 1 it returns
            // "1 Coin". If PluralName is empty, the singular name is kept.
            string itemName = Name;
            if (Quantity != 1 && !string.IsNullOrEmpty(PluralName))
            {
                itemName = PluralName;
            }

            return $"{Quantity} {itemName}";
        }

        public override string ToString()
        {
            // Uses CommodityKey rather than Name, so the output shows the key.
            switch (ItemType)
            {
                case CommodityItemType.Giftable:
                    return $"{Quantity} gifts of {CommodityKey}";
                default:
                    return $"{Quantity} {CommodityKey}";
            }
        }

        public void PopulateInformationFrom(Commodity commodity, string categoryKey)
        {
            // Resolves the serializer on every call. Metadata arrives from the commodity as a
            // string and is turned into a dictionary. ItemType, Quantity, CommodityCategoryName
            // and IsConsumable are not touched here.
            IJsonSerializer jsonSerializer = CommonServiceFactory.GetService<IJsonSerializer>();
            
            CommodityId = commodity.Id;
            MappedValue = commodity.MappedValue;
            MappedType = commodity.MappedType;
            CommodityKey = commodity.Key;
            CommodityCategoryId = commodity.CategoryId;
            Name = commodity.Name;
            PluralName = commodity.PluralName;
            Metadata = jsonSerializer.DeserializeMetadata(commodity.Metadata);
            CategoryKey = categoryKey;
        }
    }
}
