/*
 * Registers SwingAnimation for both outgoing and incoming views, then runs base Begin.
 */
using UnityEngine;

namespace RentaFen
{
	public class SwingSegue : Segue
	{
		public override void Begin ()
		{
			RegisterFromAnimationType(typeof(SwingAnimation));
			RegisterToAnimationType(typeof(SwingAnimation));
			base.Begin();
		}
	}
}
