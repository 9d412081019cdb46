/*
 * Plain data object for a roll: game, die skin, rolled values, device-player and skip-animation
 * flags. Unlike its neighbours it does not implement IDomainEvent.
 */
using Dice.Client.Modules.Game;

public class PlayerRolledEvent
{
    public PlayerRolledEvent()
    {
    }

    public bool IsDevicePlayer { get; set; }
    public Game Game { get; set; }
    public DieSkinHolder DieSkin { get; set; }
    public int[] Rolls { get; set; }
    public bool SkipAnimation { get; set; }
}
