/*
 * Registers StretchAnimation for both outgoing and incoming views, then runs base Begin.
 */
using UnityEngine;

namespace RentaFen
{
	public class StretchSegue : Segue
	{
		public override void Begin ()
		{
			RegisterFromAnimationType(typeof(StretchAnimation));
			RegisterToAnimationType(typeof(StretchAnimation));
			base.Begin();
		}
	}
}
