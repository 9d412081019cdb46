/*
 * Registers SlideAnimation for both views. After base.Begin, it copies segueRelativeTo, edge,
 * outOppositeDirection and parallax onto each SlideAnimation found in Animations, leaving
 * animations of other types untouched. The defaults are the Left edge, outOppositeDirection on and
 * parallax off.
 */
using UnityEngine;

namespace RentaFen
{
	public class SlideSegue : Segue
	{
		[Tooltip("From which object's edges should we enter and exit? If blank, will use the edges of the Canvas.")]
		public RectTransform segueRelativeTo;
		[Tooltip("When transitioning OUT, should the target transition at only half speed, so that incoming views will overlay faster than outgoing views disappear?")]
		public bool parallax = false;
		public TransitionEdge edge = TransitionEdge.Left;
		[Tooltip("When transitioning OUT, should the target be moved off the opposite screen edge from which it entered?")]
		public bool outOppositeDirection = true;

		public override void Begin ()
		{
			RegisterFromAnimationType(typeof(SlideAnimation));
			RegisterToAnimationType(typeof(SlideAnimation));
			base.Begin();

			foreach (MojoAnimation t in Animations) {
				SlideAnimation sa = t as SlideAnimation;
				if (sa != null) {
					sa.segueRelativeTo = segueRelativeTo;
					sa.edge = edge;
					sa.outOppositeDirection = outOppositeDirection;
					sa.parallax = parallax;
				}

			}
		}
	}
}
