/*
 * Registers ShakeAnimation for both outgoing and incoming views, then runs base Begin.
 */
using UnityEngine;

namespace RentaFen
{
	public class ShakeSegue : Segue
	{
		public override void Begin ()
		{
			RegisterFromAnimationType(typeof(ShakeAnimation));
			RegisterToAnimationType(typeof(ShakeAnimation));
			base.Begin();
		}
	}
}
