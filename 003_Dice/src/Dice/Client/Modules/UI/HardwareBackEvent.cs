using RentaFen;
using Opencoding.CommandHandlerSystem;
using TorneVik.Client.Services;
using TorneVik.Common;
using UnityEngine;

namespace Dice.Client.Modules.UI
{
	// Events
	public class HardwareBackEvent : IDomainEvent
	{
	}
}
