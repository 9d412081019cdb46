/*
 * Registers FlipAnimation for both views and, after base.Begin, copies edge onto each
 * FlipAnimation found in Animations.
 */
using UnityEngine;

namespace RentaFen
{
	public class FlipSegue : Segue
	{
		public TransitionEdge edge;
		public FlipSegue ()
		{
		}
		
		public override void Begin ()
		{
			RegisterFromAnimationType(typeof(FlipAnimation));
			RegisterToAnimationType(typeof(FlipAnimation));
			base.Begin();

			foreach (MojoAnimation t in Animations) {
				FlipAnimation sa = t as FlipAnimation;
				if (sa != null) {
					sa.edge = edge;
				}
			}
		}
	}
}
