/*
 * Fades the target's CanvasGroup alpha linearly over Duration, 0 to 1 for In or 1 to 0 for Out,
 * adding the group if missing.
 */
using UnityEngine;
using System.Collections;

namespace RentaFen
{
    public class FadeAnimation : MojoAnimation
    {
        public override IEnumerator Run()
        {
			CanvasGroup group = Target.GetComponent<CanvasGroup>();
            if (group == null)
			{
				group = Target.gameObject.AddComponent<CanvasGroup>();
			}
			
			float elapsed = 0;
			while (elapsed < Duration && !IsDestroyed)
			{
				float animatedAlpha = elapsed / Duration;
				
				if (Direction == AnimationDirection.Out)
				{
					animatedAlpha = 1 - animatedAlpha;
				}
				
				group.alpha = animatedAlpha;
				
				elapsed += Time.deltaTime;
				yield return null;
			}
			
			// The loop stops short of Duration, so the end alpha is set here. With Duration 0 the
			// loop is skipped and only this runs.
			group.alpha = (Direction == AnimationDirection.Out) 
				? 0 
				: 1;
			
			End();
		}
	}
}
