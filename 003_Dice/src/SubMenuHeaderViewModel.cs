/*
 * Header bar for sub-menus. It shows bonus-roll and diamond counts from the inventory and
 * re-raises both on every InventoryItemUpdatedEvent. It also offers back, store and awards-dice
 * navigation, each of which fires the "HeaderButton" trigger before navigating.
 */
using RentaFen;
using TorneVik.Common;
using TorneVik.Client.Services;

using Dice.Client.Modules.Localization;

public class SubMenuHeaderViewModel : ViewModel {
 
    public SubMenuHeaderViewModel() : base() {}

    protected override void Start(){
        base.Start();
        DomainEvents.RegisterDomainEventHandler<InventoryItemUpdatedEvent>(evt =>{
            RefreshHeaderInventory();
        });
    }

    public void NavigateBack(){
        RaiseTrigger("HeaderButton", null);
        // The trigger fires before the pop, while this header is still on the stack.
        CommonServiceFactory.GetService<RootViewStack>().Pop(null);
    }

    public int BonusRolls {
        get{
            return GetQuantity("BonusRoll");
        }
    }

    public int Diamonds {
        get{
            return GetQuantity("DiamondDice");
        }
    }

    public void ShowStore(){
        // Presses during a transition are ignored entirely, trigger included.
        if(!IsTransitioning){
            RaiseTrigger("HeaderButton", null);
            CommonServiceFactory.GetService<Views>().MainStorefrontView.Show("BonusRollStore");
        }
    }

    public void ShowAwardsDice() {
        if (!IsTransitioning) {
            RaiseTrigger("HeaderButton", null);
            //--Jump straight to the AwardsView to prevent two update services of DiceMenuViewModel running at the same time.
            AwardsMenuViewModel awardsView = CommonServiceFactory.GetService<Views>().AwardsView;
            // The dice menu is opened before the push, so the awards view is already in its dice
            // state when it appears.
            awardsView.OpenDiceMenu(true);
            CommonServiceFactory.GetService<RootViewStack>().Push(awardsView, false, true);
        }
    }

    void RefreshHeaderInventory(){
        RaisePropertyChanged("BonusRolls", BonusRolls);
        RaisePropertyChanged("Diamonds", Diamonds);

    }

    /// <summary>
    /// Returns 0 while the inventory is not loaded yet, so the header can bind before inventory
    /// data arrives.
    /// </summary>
    int GetQuantity(string commodityKey){
        int quantity = 0;
        InventoryService inventory = CommonServiceFactory.GetService<InventoryService>();
        if (inventory.Inventory != null) {
            quantity = inventory.Inventory.GetQuantity(commodityKey);
        }
        return quantity;
    }
}
