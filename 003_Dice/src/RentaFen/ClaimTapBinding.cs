/*
 * Raises a ClaimXPEvent carrying this object's world position, then runs the base tap handling.
 */
using Dice.Client.Modules.UI;
using UnityEngine;
using TorneVik.Client.Services;

namespace RentaFen {
	public class ClaimTapBinding : TapBinding {
		protected override void OnInvoke() {
			var claimXPEvent = new ClaimXPEvent(transform.position);
			DomainEvents.Raise(claimXPEvent);

			base.OnInvoke();
		}
	}
}
