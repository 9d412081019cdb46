/*
 * Shows one tower in the awards list. SetData stores a TowerInfoModel and raises every bound
 * property. The getters then read the tower name, the current streak count and the chest sprite
 * for that streak from the model. OpenTower raises a trigger, gives the same model to the shared
 * tower view and pushes that view onto the root view stack.
 */
using Dice.Client.Modules.Localization;
using Dice.Client.Modules.UI;
using RentaFen;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.DiceMasters;

public class DMSAwardCellViewModel : ViewModel
{
    private TowerInfoModel _data;

    public override void SetData(object data)
    {
        // The as cast gives null for any object that isn't a TowerInfoModel, and the base gets
        // that same null. The getters below read _data directly, so they need a model to be set
        // first.
        base.SetData(_data = data as TowerInfoModel);
        RaiseAllPropertiesChanged();
    }

    public string TowerName
    {
        get { return _data.Tower.Name; }
    }

    public string SubStreakText
    {
        get
        {
            string ret = LocalizationManager.GetString("AwardDmsSubtext", "You have a {0} Streak so far!",
                                                       "shown as a subtitle in the awards menu for in-progress towers. {0} is how long the streak is.");

            return string.Format(ret, _data.Status.StreakCount);
        }
    }

    public Sprite StreakChest
    {
        get
        {
            return CommonServiceFactory.GetService<StaticImages>().GetDmsChestSprite(_data.GetStreakChestRank(_data.Status.StreakCount));
        }
    }

    public void OpenTower()
    {
        RaiseTrigger("OpenTower");
        var tower = CommonServiceFactory.GetService<Views>().DMSTowerView;
        tower.SetTower(_data);
        CommonServiceFactory.GetService<RootViewStack>().Push(tower, false, true);
    }
}
