/*
 * Builds popup text that tells the player how many more of a tournament's entry commodity they
 * need and prompts them to buy more. Both strings use only the first EntryCost entry. Start
 * assigns a fresh ClientTournamentDto, and while its TournamentMetadata is null, both properties
 * return null.
 */
using RentaFen;

using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;
using TorneVik.Common;

public class TournamentCommodityNeededViewModel : ViewModel {
    ClientTournamentDto _tournament;

    public TournamentCommodityNeededViewModel() : base() { }

    protected override void Start() {
        base.Start();
        this._tournament = new ClientTournamentDto();
    }


    public string CommodityNeeded {
        get {
            if (_tournament == null || _tournament.TournamentMetadata == null) {
                return null;
            }

            var inventoryService = CommonServiceFactory.GetService<InventoryService>();
            // Unlike the header's inventory lookup, there is no check that Inventory is loaded,
            // and EntryCost needs at least one entry.
            var commodityQuantity = inventoryService.Inventory.GetQuantity(_tournament.TournamentMetadata.EntryCost[0].Key);
            // The cost is cast to int, which drops any fraction. For example, a cost of 100 with
            // 40 owned gives 60; owning 120 gives -20.
            var additionalNeeded = (int)_tournament.TournamentMetadata.EntryCost[0].Quantity - commodityQuantity;

            return string.Format(
                LocalizationManager.GetString(
                    "TournamentCommodityNeeded",
                    "You need an additional {0}{1} to enter this tournament.",
                    "Shown on popup when user doesn't have enough commodities to pay entry cost."), additionalNeeded, CommodityStringHelper.GetSprite(_tournament.TournamentMetadata.EntryCost[0].Key));
        }
    }

    public string GetMore {
        get {
            if (_tournament == null || _tournament.TournamentMetadata == null) {
                return null;
            }

            // Only the commodity sprite goes into this prompt; no quantity is shown.
            return string.Format(
                LocalizationManager.GetString(
                    "TournamentGetMore",
                    "Buy more {0} in the store!",
                    "Shown on popup when user doesn't have enough commodities to pay entry cost."), CommodityStringHelper.GetSprite(_tournament.TournamentMetadata.EntryCost[0].Key));
        }
    }
}
