using UnityEngine;

namespace RentaFen
{
    public class BounceSegue : Segue
    {
        /// <summary>
        /// From which object's edges should we enter and exit? If blank, will use the edges of the Canvas.
        /// </summary>
        [Tooltip("From which object's edges should we enter and exit? If blank, will use the edges of the Canvas.")]
        public RectTransform segueRelativeTo;

        public TransitionEdge edge;

        public override void Begin()
        {
            RegisterFromAnimationType(typeof(BounceAnimation));
            RegisterToAnimationType(typeof(BounceAnimation));

            // Edge and reference rect are copied after base.Begin, on each bounce animation
            // instance present.
            base.Begin();
            foreach (MojoAnimation anim in Animations)
            {
                BounceAnimation bounceInAnim2 = anim as BounceAnimation;
                if (bounceInAnim2 != null)
                {
                    bounceInAnim2.edge = edge;
                    // Null means the Canvas edges are used, as the tooltip above says.
                    bounceInAnim2.segueRelativeTo = segueRelativeTo;
                }
            }
        }
    }
}
