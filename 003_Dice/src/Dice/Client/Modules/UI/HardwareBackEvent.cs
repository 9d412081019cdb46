using RentaFen;
using Opencoding.CommandHandlerSystem;
using Dice.CommandHandlers;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Modules.Assets;
using TorneVik.Modules.Core;
using Streams;
using Storage;
using UnityEngine;

namespace Dice.Client.Modules.UI
{
	// Events
	public class HardwareBackEvent : IDomainEvent
	{
	}
}
