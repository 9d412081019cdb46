/*
 * Registers WipeAnimation only for the incoming view, then copies edge onto each WipeAnimation
 * found in Animations.
 */
using UnityEngine;

namespace RentaFen
{
	public class WipeSegue : Segue
	{
		public TransitionEdge edge;
		
		public override void Begin ()
		{
			RegisterToAnimationType(typeof(WipeAnimation));
			base.Begin();

			foreach (MojoAnimation t in Animations) {
				WipeAnimation sa = t as WipeAnimation;
				if (sa != null) {
					sa.edge = edge;
				}
			}
		}
	}
}
