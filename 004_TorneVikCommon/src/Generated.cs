/*
 * Defines the protobuf data shapes for commodities (priced items), the responses that list them,
 * and a user's inventory, plus a set of commodity key strings and an enum mapping.
 * CommodityInfoDto carries one commodity's identity, price, denomination, sale and banner details,
 * and cap and recharge settings. The list responses carry these DTOs either grouped under int keys
 * or as a flat list, each next to an active sale and an int-to-int map of purchase counts.
 * InventoryGetResponse holds InventoryInfo records and answers presence checks, and it counts an
 * item as held only when the item's quantity passes a threshold.
 */
namespace TorneVik.Common {
	/// <summary>
	/// Each ProtoMember number is the field's wire tag. Renaming a property leaves encoded data
	/// readable, but changing a number or a member's type breaks data that was encoded before.
	/// Credits and Metadata carry no ProtoMember, so protobuf-net does not write or read them.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class CommodityInfoDto {

		/// <summary>
		/// Backing list for Credits. It stays null until Credits is first read.
		/// </summary>
		System.Collections.Generic.IList<ICommodityCredit> _credits;

		public CommodityInfoDto() {
		}

		public System.Collections.Generic.IList<ICommodityCredit> Credits {
			get {
				// The getter never returns null. The first read on a fresh instance stores a new
				// empty list, and later reads return that same list, so callers can add to it
				// directly.
				return _credits ?? (_credits = new System.Collections.Generic.List<ICommodityCredit>());
			}
			set {
				// Assigning null is accepted and only clears the field. The next read then creates
				// a fresh empty list.
				_credits = value;
			}
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Nullable<int> _mappedValue;

		[ProtoBuf.ProtoMember(1)]
		public System.Nullable<int> MappedValue {
			get { return this._mappedValue; }
			set { this._mappedValue = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _mappedType;

		[ProtoBuf.ProtoMember(2)]
		public string MappedType {
			get { return this._mappedType; }
			set { this._mappedType = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		int _priceCategoryId;

		[ProtoBuf.ProtoMember(3)]
		public int PriceCategoryId {
			get { return this._priceCategoryId; }
			set { this._priceCategoryId = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		int _commodityPriceId;

		[ProtoBuf.ProtoMember(4)]
		public int CommodityPriceId {
			get { return this._commodityPriceId; }
			set { this._commodityPriceId = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		int _commodityId;

		[ProtoBuf.ProtoMember(5)]
		public int CommodityId {
			get { return this._commodityId; }
			set { this._commodityId = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _commodityKey;

		[ProtoBuf.ProtoMember(6)]
		public string CommodityKey {
			get { return this._commodityKey; }
			set { this._commodityKey = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _categoryKey;

		[ProtoBuf.ProtoMember(7)]
		public string CategoryKey {
			get { return this._categoryKey; }
			set { this._categoryKey = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		int _commodityCategoryId;

		[ProtoBuf.ProtoMember(8)]
		public int CommodityCategoryId {
			get { return this._commodityCategoryId; }
			set { this._commodityCategoryId = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _commodityCategoryName;

		[ProtoBuf.ProtoMember(9)]
		public string CommodityCategoryName {
			get { return this._commodityCategoryName; }
			set { this._commodityCategoryName = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _name;

		[ProtoBuf.ProtoMember(10)]
		public string Name {
			get { return this._name; }
			set { this._name = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		int _quantity;

		[ProtoBuf.ProtoMember(11)]
		public int Quantity {
			get { return this._quantity; }
			set { this._quantity = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		int _sortOrder;

		[ProtoBuf.ProtoMember(12)]
		public int SortOrder {
			get { return this._sortOrder; }
			set { this._sortOrder = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		int _denominationCommodityId;

		[ProtoBuf.ProtoMember(13)]
		public int DenominationCommodityId {
			get { return this._denominationCommodityId; }
			set { this._denominationCommodityId = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _denominationCommodityName;

		[ProtoBuf.ProtoMember(14)]
		public string DenominationCommodityName {
			get { return this._denominationCommodityName; }
			set { this._denominationCommodityName = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _denominationCommodityKey;

		[ProtoBuf.ProtoMember(15)]
		public string DenominationCommodityKey {
			get { return this._denominationCommodityKey; }
			set { this._denominationCommodityKey = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _denominationCommodityCategoryKey;

		[ProtoBuf.ProtoMember(16)]
		public string DenominationCommodityCategoryKey {
			get { return this._denominationCommodityCategoryKey; }
			set { this._denominationCommodityCategoryKey = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		decimal _price;

		[ProtoBuf.ProtoMember(17)]
		public decimal Price {
			get { return this._price; }
			set { this._price = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _iapSku;

		[ProtoBuf.ProtoMember(18)]
		public string IAPSku {
			get { return this._iapSku; }
			set { this._iapSku = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Nullable<int> _abVariantId;

		[ProtoBuf.ProtoMember(19)]
		public System.Nullable<int> ABVariantId {
			get { return this._abVariantId; }
			set { this._abVariantId = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Nullable<int> _bannerType;

		[ProtoBuf.ProtoMember(20)]
		public System.Nullable<int> BannerType {
			get { return this._bannerType; }
			set { this._bannerType = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _bannerText;

		[ProtoBuf.ProtoMember(21)]
		public string BannerText {
			get { return this._bannerText; }
			set { this._bannerText = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		bool _isOnSale;

		[ProtoBuf.ProtoMember(22)]
		public bool IsOnSale {
			get { return this._isOnSale; }
			set { this._isOnSale = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _subtitle;

		[ProtoBuf.ProtoMember(23)]
		public string Subtitle {
			get { return this._subtitle; }
			set { this._subtitle = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		CommodityItemType _itemType;

		[ProtoBuf.ProtoMember(24)]
		public CommodityItemType ItemType {
			get { return this._itemType; }
			set { this._itemType = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Nullable<int> _cap;

		/// <summary>
		/// Tag 26 follows tag 24; tag 25 is not used in this class. Reusing an unused number for a
		/// new member avoids clashing only if no earlier encoding used it.
		/// </summary>
		[ProtoBuf.ProtoMember(26)]
		public System.Nullable<int> Cap {
			get { return this._cap; }
			set { this._cap = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Nullable<int> _rechargeAmount;

		[ProtoBuf.ProtoMember(27)]
		public System.Nullable<int> RechargeAmount {
			get { return this._rechargeAmount; }
			set { this._rechargeAmount = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Nullable<System.TimeSpan> _rechargeTime;

		[ProtoBuf.ProtoMember(28)]
		public System.Nullable<System.TimeSpan> RechargeTime {
			get { return this._rechargeTime; }
			set { this._rechargeTime = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Collections.Generic.Dictionary<string, object> _metadata;
		/// <summary>
		/// Unlike Credits, Metadata has no lazy creation, so it stays null until assigned. Callers
		/// must check for null before indexing into it.
		/// </summary>
		public System.Collections.Generic.Dictionary<string, object> Metadata {
			get { return this._metadata; }
			set { this._metadata = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		bool _isConsumable;

		/// <summary>
		/// IsConsumable uses tag 30. Tag 29 is not used by any member of this class.
		/// </summary>
		[ProtoBuf.ProtoMember(30)]
		public bool IsConsumable {
			get { return this._isConsumable; }
			set { this._isConsumable = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Nullable<int> _maxPurchasesPerUser;

		[ProtoBuf.ProtoMember(31)]
		public System.Nullable<int> MaxPurchasesPerUser {
			get { return this._maxPurchasesPerUser; }
			set { this._maxPurchasesPerUser = value; }
		}
		/// <summary>Creates a shallow copy of this instance.</summary>
		public CommodityInfoDto Clone() {
			// Copies every property one by one into a new instance. Value and string properties
			// become independent, but the list and the dictionary are shared by reference.
			var __xslt__o = new CommodityInfoDto();
			// Reading this.Credits runs the lazy getter. If the source had no list yet, the source
			// now gets an empty list and the clone is handed that same list. Adding a credit to
			// either object then shows up in both.
			__xslt__o.Credits = this.Credits ;
			__xslt__o.MappedValue = this.MappedValue;
			__xslt__o.MappedType = this.MappedType;
			__xslt__o.PriceCategoryId = this.PriceCategoryId;
			__xslt__o.CommodityPriceId = this.CommodityPriceId;
			__xslt__o.CommodityId = this.CommodityId;
			__xslt__o.CommodityKey = this.CommodityKey;
			__xslt__o.CategoryKey = this.CategoryKey;
			__xslt__o.CommodityCategoryId = this.CommodityCategoryId;
			__xslt__o.CommodityCategoryName = this.CommodityCategoryName;
			__xslt__o.Name = this.Name;
			__xslt__o.Quantity = this.Quantity;
			__xslt__o.SortOrder = this.SortOrder;
			__xslt__o.DenominationCommodityId = this.DenominationCommodityId;
			__xslt__o.DenominationCommodityName = this.DenominationCommodityName;
			__xslt__o.DenominationCommodityKey = this.DenominationCommodityKey;
			__xslt__o.DenominationCommodityCategoryKey = this.DenominationCommodityCategoryKey;
			__xslt__o.Price = this.Price;
			__xslt__o.IAPSku = this.IAPSku;
			__xslt__o.ABVariantId = this.ABVariantId;
			__xslt__o.BannerType = this.BannerType;
			__xslt__o.BannerText = this.BannerText;
			__xslt__o.IsOnSale = this.IsOnSale;
			__xslt__o.Subtitle = this.Subtitle;
			__xslt__o.ItemType = this.ItemType;
			__xslt__o.Cap = this.Cap;
			__xslt__o.RechargeAmount = this.RechargeAmount;
			__xslt__o.RechargeTime = this.RechargeTime;
			// Metadata is shared the same way as Credits, but without lazy creation. A null source
			// dictionary stays null on the clone, and a non-null one is the same instance in both
			// objects.
			__xslt__o.Metadata = this.Metadata ;
			__xslt__o.IsConsumable = this.IsConsumable;
			__xslt__o.MaxPurchasesPerUser = this.MaxPurchasesPerUser;
			return __xslt__o;
		}
	}



	/// <summary>
	/// Holds string keys for commodities. A value does not always match its field name:
	/// DiceBonusRolls is "BonusRoll" and UnknownWinningScratcher is "UnkwnWinnerScratcher". Code
	/// that compares keys must use the values, not the names.
	/// </summary>
	public static class CommodityKeys {

		public const string USD = "USD";

		public const string USP = "USP";

		public const string Coins = "Coins";

		public const string Stars = "Stars";

		public const string NoAds = "NoAds";

		public const string Energy = "Energy";

		public const string FreeTournaments = "FreeTournaments";

		public const string DiceBonusRolls = "BonusRoll";

		public const string TournamentTokens = "TournamentToken";

		public const string DiamondDice = "DiamondDice";

		public const string UnknownScratcher = "UnknownScratcher";

		public const string UnknownWinningScratcher = "UnkwnWinnerScratcher";

		public const string EmptyScratcher = "EmptyScratcher";

		public const string Buffs = "BF.";

		public const string Key = "Key";

		public const string SecretMachine = "SecretMachine";

		/// <summary>
		/// Uses reflection to find the public static fields and keeps only the const (literal)
		/// ones, which excludes All itself because All is static readonly. It reads each value with
		/// GetValue(null) because the fields are static. Where and Select are deferred, so the
		/// field holds a query rather than a list, and the reflection runs again on every
		/// enumeration. A new const string added here is picked up automatically, which gives 16
		/// strings for the constants above. A const of another type would make the string cast
		/// throw.
		/// </summary>
		public static readonly System.Collections.Generic.IEnumerable<string> All =
			System.Linq.Enumerable.Select(
				System.Linq.Enumerable.Where(
					typeof(CommodityKeys).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static),
					f => f.IsLiteral
				),
				f => (string)f.GetValue(null)
			);

	}

	/// <summary>
	/// Groups commodity DTOs in lists under int keys. All three properties start null, and the
	/// deserializer or the caller sets them.
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtobufGenericType(typeof(Response<>))]
	public class CommodityListAllResponse {

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<CommodityInfoDto>> _priceCategories;

		[ProtoBuf.ProtoMember(1)]
		public System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<CommodityInfoDto>> PriceCategories {
			get { return this._priceCategories; }
			set { this._priceCategories = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		TimeLimitedSaleModel _activeSale;

		[ProtoBuf.ProtoMember(2)]
		public TimeLimitedSaleModel ActiveSale {
			get { return this._activeSale; }
			set { this._activeSale = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Collections.Generic.Dictionary<int, int> _userPurchaseCounts;

		/// <summary>
		/// An int-to-int map of purchase counts. It has no default instance, so lookups need a null
		/// check first.
		/// </summary>
		[ProtoBuf.ProtoMember(3)]
		public System.Collections.Generic.Dictionary<int, int> UserPurchaseCounts {
			get { return this._userPurchaseCounts; }
			set { this._userPurchaseCounts = value; }
		}

	}

	/// <summary>
	/// Shaped like CommodityListAllResponse at tags 2 and 3, but tag 1 holds one flat list instead
	/// of an int-keyed grouping. The two types are therefore not wire-compatible at tag 1.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class CommodityListResponse {

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Collections.Generic.IList<CommodityInfoDto> _commodities;

		[ProtoBuf.ProtoMember(1)]
		public System.Collections.Generic.IList<CommodityInfoDto> Commodities {
			get { return this._commodities; }
			set { this._commodities = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		TimeLimitedSaleModel _activeSale;

		[ProtoBuf.ProtoMember(2)]
		public TimeLimitedSaleModel ActiveSale {
			get { return this._activeSale; }
			set { this._activeSale = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Collections.Generic.Dictionary<int, int> _userPurchaseCounts;

		[ProtoBuf.ProtoMember(3)]
		public System.Collections.Generic.Dictionary<int, int> UserPurchaseCounts {
			get { return this._userPurchaseCounts; }
			set { this._userPurchaseCounts = value; }
		}
	}

	/// <summary>
	/// A plain string key/value pair. Both parts are null until set.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class CommodityMetadata {

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _key;

		[ProtoBuf.ProtoMember(1)]
		public string Key {
			get { return this._key; }
			set { this._key = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _value;

		[ProtoBuf.ProtoMember(2)]
		public string Value {
			get { return this._value; }
			set { this._value = value; }
		}
	}

	/// <summary>
	/// Exposes a concrete List rather than IList, and it is null until assigned.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class IAPGetResponse {

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Collections.Generic.List<CommodityInfoDto> _prices;

		[ProtoBuf.ProtoMember(1)]
		public System.Collections.Generic.List<CommodityInfoDto> Prices {
			get { return this._prices; }
			set { this._prices = value; }
		}
	}

	/// <summary>
	/// Names a commodity and a category by key along with a quantity. Nothing here checks the keys
	/// against CommodityKeys or checks the sign of the quantity.
	/// </summary>
	[ProtoBuf.ProtoContract]
	public class IncentiveModel {

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _commodityKey;

		[ProtoBuf.ProtoMember(1)]
		public string CommodityKey {
			get { return this._commodityKey; }
			set { this._commodityKey = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		string _categoryKey;

		[ProtoBuf.ProtoMember(2)]
		public string CategoryKey {
			get { return this._categoryKey; }
			set { this._categoryKey = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		int _quantity;

		[ProtoBuf.ProtoMember(3)]
		public int Quantity {
			get { return this._quantity; }
			set { this._quantity = value; }
		}
	}

	/// <summary>
	/// Gifts and Items are separate lists. Every HasItem and HasItemAndQuantity query searches
	/// Items only, never Gifts.
	/// </summary>
	[ProtoBuf.ProtoContract]
	[ProtobufGenericType(typeof(Response<>))]
	public class InventoryGetResponse {

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Collections.Generic.IList<InventoryInfo> _gifts;

		[ProtoBuf.ProtoMember(1)]
		public System.Collections.Generic.IList<InventoryInfo> Gifts {
			get { return this._gifts; }
			set { this._gifts = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Collections.Generic.IList<InventoryInfo> _items;

		[ProtoBuf.ProtoMember(2)]
		public System.Collections.Generic.IList<InventoryInfo> Items {
			get { return this._items; }
			set { this._items = value; }
		}

		public InventoryGetResponse()
		{
			// Starting Items as an empty list lets the query methods run on a new instance and
			// return false. If Items is later set to null, Enumerable.Any throws
			// ArgumentNullException. Gifts gets no such default.
			this.Items = new System.Collections.Generic.List<InventoryInfo>();
		}

		public bool HasItem(int commodityId) {
			// Matches by commodity id and also requires Quantity > 0 through the predicate
			// overload. An entry with quantity 0 counts as not held.
			return HasItem(item => item.CommodityId == commodityId);
		}

		public bool HasEnumMappedTo(System.Enum value) {
			// The enum is converted to int for each item inside the lambda. For example, an enum
			// member with underlying value 5 matches items whose CommodityMappedValue is 5. An
			// enum whose value falls outside the int range makes Convert.ToInt32 throw
			// OverflowException, but only when Items is not empty.
			return HasItem(item => item.CommodityMappedValue == System.Convert.ToInt32(value));
		}

		public bool HasCommodityKey(string key) {
			// Uses the string == operator, which compares ordinally and is case-sensitive, so
			// "coins" does not match "Coins". A null key matches items whose CommodityKey is null.
			return HasItem(item => item.CommodityKey == key);
		}

		public bool HasItem(System.Func<TorneVik.Common.BasicCommodityInfo, bool> predicate) {
			// The caller's predicate runs first and receives each InventoryInfo as a
			// BasicCommodityInfo. The result is true only if at least one matching entry also has
			// a positive quantity.
			return System.Linq.Enumerable.Any(this.Items, i => predicate(i) && i.Quantity > 0);
		}

		public bool HasItemAndQuantity(int commodityId, int quantity) {
			return HasItemAndQuantity(item => item.CommodityId == commodityId, quantity);
		}

		public bool HasItemAndQuantity(System.Func<TorneVik.Common.BasicCommodityInfo, bool> predicate, int quantity) {
			// Uses >= instead of > 0. For an item with Quantity 3, a quantity argument of 3 gives
			// true and 4 gives false. A quantity argument of 1 behaves like HasItem. A quantity
			// argument of 0 also accepts entries whose Quantity is 0, which HasItem rejects.
			return System.Linq.Enumerable.Any(this.Items, i => predicate(i) && i.Quantity >= quantity);
		}
	}

	[ProtoBuf.ProtoContract]
	public class InventoryInfo : TorneVik.Common.BasicCommodityInfo {

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		int _quantity;

		/// <summary>
		/// Quantity uses tag 1 inside this subclass.
		/// </summary>
		[ProtoBuf.ProtoMember(1)]
		public int Quantity {
			get { return this._quantity; }
			set { this._quantity = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Nullable<System.DateTime> _rechargeStartTime;

		[ProtoBuf.ProtoMember(2)]
		public System.Nullable<System.DateTime> RechargeStartTime {
			get { return this._rechargeStartTime; }
			set { this._rechargeStartTime = value; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		System.Nullable<System.DateTime> _modifiedDate;

		[ProtoBuf.ProtoMember(3)]
		public System.Nullable<System.DateTime> ModifiedDate {
			get { return this._modifiedDate; }
			set { this._modifiedDate = value; }
		}

		/// <summary>
		/// Passes the id and name to the base constructor and sets only Quantity. Both dates stay
		/// null.
		/// </summary>
		public InventoryInfo(int commodityId, string name, int quantity) : base(commodityId, name) {
			this.Quantity = quantity;
		}

		/// <summary>
		/// Needed for object-initializer use and for deserialization. It leaves Quantity at 0, so
		/// HasItem treats such an entry as not held until Quantity is set.
		/// </summary>
		public InventoryInfo() {
		}
	}

	public static class InventoryItemTypeExtensions {

		/// <summary>Maps an Own->Inventory and Giftable->Giftable</summary>
		public static TorneVik.Common.CommodityItemType ToCommodityItemType(this TorneVik.Common.InventoryItemType type) {
			switch (type) {
				case InventoryItemType.Own:
					return TorneVik.Common.CommodityItemType.Inventory;
				case InventoryItemType.Giftable:
					return TorneVik.Common.CommodityItemType.Giftable;
			}
			// Reached for any value other than Own or Giftable, including ints cast to the enum
			// that match no defined member. Adding a member to InventoryItemType needs a new case
			// here, or converting that member throws.
			throw new System.NotImplementedException();
		}
	}
}
