/*
 * Client-side store listing that copies a server SKU and adds display fields plus a cost per bonus
 * roll, computed once at construction. The first debit and first credit commodities are looked up
 * in the commodity manifest every time they are read.
 */
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client
{
	public class StoreListing : StoreListingSkuDto
	{
		private float? _costPerBonusRoll;

		public StoreListing()
		{
		}

		public StoreListing(StoreListingSkuDto dto)
		{
			this.Credit = dto.Credit;
			this.Debit = dto.Debit;
			this.DisplayDetails = dto.DisplayDetails;
			this.FallbackListing = dto.FallbackListing;
			this.IapSku = dto.IapSku;
			this.Name = dto.Name;
			this.OriginalListing = dto.OriginalListing;
			this.PurchaseLimitPerCustomer = dto.PurchaseLimitPerCustomer;

			// Computed here rather than on each read, so the commodity manifest must already be
			// loaded; the parameterless constructor leaves it null.
			this._costPerBonusRoll = ComputeCostPerBonusRoll();
		}

		public float PercentBonus { get; set; }
		public int OrdinalIndex { get; set; }

		public DiceCommodityDto FirstDebitCommodity
		{
			get
			{
				DiceCommodityDto commodity = null;
				// Null when there is no debit or it has no adjustments; only the first adjustment
				// is used.
				if (this.Debit != null && this.Debit.Adjustments.NullSafeCount() > 0)
				{
					commodity = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest.GetCommodity(this.Debit.Adjustments[0].CommodityKey);
				}
				return commodity;
			}
		}

		public DiceCommodityDto FirstCreditCommodity
		{
			get
			{
				DiceCommodityDto commodity = null;
				if (this.Credit != null && this.Credit.Adjustments.NullSafeCount() > 0)
				{
					commodity = CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest.GetCommodity(this.Credit.Adjustments[0].CommodityKey);
				}
				return commodity;
			}
		}

		public float? CostPerBonusRoll
		{
			get
			{
				return _costPerBonusRoll;
			}
		}

		/// <summary>
		/// Defined only for listings that debit USP and credit BonusRoll; e.g. a debit quantity of
		/// 499 and a credit quantity of 100 give 4.99.
		/// </summary>
		private float? ComputeCostPerBonusRoll()
		{
			float? ret = null;
			var debit = this.FirstDebitCommodity;
			if (debit != null && debit.Key == "USP")
			{
				var credit = this.FirstCreditCommodity;
				if (credit != null && credit.Key == "BonusRoll")
				{
					ret = (float)this.Debit.Adjustments[0].Quantity / (float)this.Credit.Adjustments[0].Quantity;
				}
			}
			return ret;
		}

		public override string ToString()
		{
			return string.Format("[StoreListing: PercentBonus={0}, FirstDebitCommodity={1}, FirstCreditCommodity={2}, CostPerBonusRoll={3}]", PercentBonus, FirstDebitCommodity, FirstCreditCommodity, CostPerBonusRoll);
		}
	}
}
