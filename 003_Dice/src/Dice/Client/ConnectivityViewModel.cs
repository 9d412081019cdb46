/*
 * Keeps the last known connectivity state, starting as online, and raises ConnectivityLost or
 * ConnectivityRegained only when a ConnectivityChangedEvent reports a different state, so repeated
 * events raise nothing.
 */
using System;
using TorneVik.Client.Services;
using RentaFen;

namespace Dice.Client
{
	public class ConnectivityViewModel : ViewModel
	{
		private bool isOnline = true;

		protected override void Start()
		{
			base.Start();
			DomainEvents.RegisterDomainEventHandler<ConnectivityChangedEvent>(evt =>
			{
				if (evt.IsOnline)
				{
					if (!isOnline)
					{
						RaiseTrigger("ConnectivityRegained");
					}
				}
				else
				{
					if (isOnline)
					{
						RaiseTrigger("ConnectivityLost");
					}
				}
				isOnline = evt.IsOnline;
			});
		}

		public string ReconnectingStatusText { get { return String.Empty; } }
	}
}
