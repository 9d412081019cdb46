/*
 * Registers ScreechAnimation for both views. After base.Begin, it copies segueRelativeTo, edge and
 * outOppositeDirection onto each ScreechAnimation in Animations and leaves other animation types
 * untouched. Edge defaults to Left and outOppositeDirection to true.
 */
using UnityEngine;

namespace RentaFen
{
	public class ScreechSegue : Segue
	{
		[Tooltip("From which object's edges should we enter and exit? If blank, will use the edges of the Canvas.")]
		public RectTransform segueRelativeTo;
		public TransitionEdge edge = TransitionEdge.Left;
		[Tooltip("When transitioning OUT, should the target be moved off the opposite screen edge from which it entered?")]
		public bool outOppositeDirection = true;

		public override void Begin ()
		{
			RegisterFromAnimationType(typeof(ScreechAnimation));
			RegisterToAnimationType(typeof(ScreechAnimation));
			base.Begin();

			foreach (MojoAnimation t in Animations) {
				ScreechAnimation sa = t as ScreechAnimation;
				if (sa != null) {
					sa.segueRelativeTo = segueRelativeTo;
					sa.edge = edge;
					sa.outOppositeDirection = outOppositeDirection;
				}
			}
		}
	}
}
