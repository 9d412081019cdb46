/*
 * Promo for fast play whose only action pushes the tournament lobby view model, fetched as a
 * service, onto the root view stack.
 */
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.UI;
using Opencoding.CommandHandlerSystem;
using RentaFen;
public class EndOfTurnFastPlayViewModel : ViewModel
{
    public EndOfTurnFastPlayViewModel()
    {
    }

    public void EnterTournamentLobby()
    {
        var vm = CommonServiceFactory.GetService<TournamentLobbyViewModel>();
        CommonServiceFactory.GetService<RootViewStack>().Push(vm, false, true);
    }
}
