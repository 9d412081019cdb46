/*
 * Registers EmptyAnimation for both outgoing and incoming views, then runs base Begin.
 */
using UnityEngine;

namespace RentaFen
{
	public class EmptySegue : Segue
	{
		public override void Begin ()
		{
			RegisterFromAnimationType(typeof(EmptyAnimation));
			RegisterToAnimationType(typeof(EmptyAnimation));
			base.Begin();
		}
	}
}
