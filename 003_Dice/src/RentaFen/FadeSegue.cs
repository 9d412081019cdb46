/*
 * Registers FadeAnimation for both outgoing and incoming views, then runs base Begin.
 */
using UnityEngine;

namespace RentaFen
{
	public class FadeSegue : Segue
	{
		public override void Begin ()
		{
			RegisterFromAnimationType(typeof(FadeAnimation));
			RegisterToAnimationType(typeof(FadeAnimation));
			base.Begin();
		}
	}
}
