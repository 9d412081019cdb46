/*
 * Registers ToastAnimation for both views. After base.Begin, it copies edge and segueRelativeTo
 * onto each ToastAnimation in Animations, with edge defaulting to Bottom.
 */
using UnityEngine;

namespace RentaFen
{
	public class ToastSegue : Segue
	{
		[Tooltip("From which object's edges should we enter and exit? If blank, will use the edges of the Canvas.")]
		public RectTransform segueRelativeTo;
		public TransitionEdge edge = TransitionEdge.Bottom;

		public override void Begin ()
		{
			RegisterFromAnimationType(typeof(ToastAnimation));
			RegisterToAnimationType(typeof(ToastAnimation));
			base.Begin();

			foreach (MojoAnimation t in Animations) {
				ToastAnimation sa = t as ToastAnimation;
				if (sa != null) {
					sa.edge = edge;
					sa.segueRelativeTo = segueRelativeTo;
				}
			}
		}
	}
}
