/*
 * Domain event payload for a used bonus roll: a free flag, the game and the tower.
 */
using Dice.Client.Modules.Game;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client
{
    public class BonusRollUsedEvent : IDomainEvent
    {
        public bool WasFree { get; set; }
        public Modules.Game.Game Game { get; set; }
        public TowerInfoModel Tower { get; set; }
    }
}
