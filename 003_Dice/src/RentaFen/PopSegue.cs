/*
 * Registers PopAnimation for both outgoing and incoming views, then runs base Begin.
 */
using UnityEngine;

namespace RentaFen
{
	public class PopSegue : Segue
	{
		public override void Begin ()
		{
			RegisterFromAnimationType(typeof(PopAnimation));
			RegisterToAnimationType(typeof(PopAnimation));
			base.Begin();
		}
	}
}
