/*
 * Sets the target's alpha to 0 for Out or 1 for In in one step, adding a CanvasGroup if needed,
 * and ends without waiting a frame.
 */
using UnityEngine;
using System.Collections;


namespace RentaFen
{
    public class AppearAnimation : MojoAnimation
    {
        public override IEnumerator Run()
        {
            var group = Target.GetComponent<CanvasGroup>();
            if (group == null)
            {
                group = Target.gameObject.AddComponent<CanvasGroup>();
            }
            group.alpha = Direction == AnimationDirection.Out ? 0 : 1;
			
			End();
			yield break;
        }
    }        
}
