/*
 * Looks up the commodity key equipped for a vanity domain, with frame and dice helpers that fall
 * back to the classic keys when nothing is equipped there.
 */
using TorneVik.Common;

namespace Dice.Client
{
	public static class EquippedVanityItemsExtensions
	{
		/// <summary>
		/// Returns null when the items object, its map or the domain entry is missing, since
		/// TryGetValue leaves the key null on a miss.
		/// </summary>
		public static string GetCommodityKeyForDomain(this EquippedVanityItems equippedItems, string domain)
		{
			string commodityKey = null;
			
			if (equippedItems != null && equippedItems.Items != null)
			{
				equippedItems.Items.TryGetValue(domain, out commodityKey);
			}
			
			return commodityKey;
		}

        public static string GetCommodityKeyForVanityFrame(this EquippedVanityItems equippedItems)
        {
            string commodityKey = GetCommodityKeyForDomain(equippedItems, VanityItemManager.VanityFrameDomain);

            // Null covers both a missing equipment record and a missing frame entry, so either
            // case shows the classic frame.
            if (commodityKey == null)
            {
                commodityKey = VanityItemManager.ClassicVanityFrameCommodityKey;
            }

            return commodityKey;
        }

        public static string GetCommodityKeyForVanityDice(this EquippedVanityItems equippedItems)
        {
            string commodityKey = GetCommodityKeyForDomain(equippedItems, VanityItemManager.VanityDiceDomain);

            if (commodityKey == null)
            {
                commodityKey = VanityItemManager.ClassicVanityDiceCommodityKey;
            }

            return commodityKey;
        }
	}
}
