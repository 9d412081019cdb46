/*
 * Registers this lobby view model with CommonServiceFactory in OnLoaded, so GetService lookups can
 * return the instance.
 */
using Dice.Client;
using Dice.Client.Modules.Game;
using Dice.Client.Modules.Localization;
using Facebook.Unity;
using RentaFen;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class MainLobbyViewModel : ViewModel
{
	protected virtual void OnLoaded()
	{
		CommonServiceFactory.Register(this);
	}
}
