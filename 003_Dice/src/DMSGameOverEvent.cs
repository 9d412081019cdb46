/*
 * Domain event carrying a finished game and a tower; IsDms2 is true only when a tower is set and
 * reports dynamic rewards.
 */
using Dice.Client.DiceMasters;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Game;

public class DMSGameOverEvent: IDomainEvent
{
    public DMSGameOverEvent()
    {
    }

    public Game Game { get; set; }
    public TowerInfoModel Tower { get; set; }
    public bool IsDms2 { get { return Tower != null && Tower.HasDynamicRewards(); } }
}
