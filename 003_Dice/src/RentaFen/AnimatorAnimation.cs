using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


namespace RentaFen
{
    public class AnimatorAnimation : MojoAnimation 
	{
		public float SegueTime { get; set; }
		public bool IsAnimationComplete { get; set; }
		
	    Dictionary<Graphic, bool> _origGraphicsEnabled;
		
		public override IEnumerator Run()
		{
	        if (Direction == AnimationDirection.In)
	        {
				// Graphics are hidden before the In trigger so the view doesn't flash in its final
				// pose before the animator's first frame.
				DisableGraphics();
			}

			// The animator can't be driven until the target is active, so wait here.
			while (!Target.gameObject.activeSelf)
			{
				yield return null;
			}

			Animator animator = Target.GetComponent<Animator>();
	        if (Direction == AnimationDirection.In)
	        {
	            animator.SetTrigger("In");
	        }
	        else
	        {
	            animator.SetTrigger("Out");
			}

			yield return null;
	        if (Direction == AnimationDirection.In)
	        {
				RestoreGraphics();
			}

			// The animation trigger usually takes a frame or two to trigger (and allow us to query
			//	 the animator to modify its play speed to accommodate the expected segue time.  So we
			//	 have our new speed fed into it here, by nature of the yield return statement above.
			animator.speed = 1f / SegueTime;
			
	        // Completion is signalled externally through IsAnimationComplete; this loop never
	        // times out on its own.
	        while (!IsAnimationComplete && !IsDestroyed)
	        {
				yield return null;
			}
				
			End();
		}
		
		void DisableGraphics()
		{
			_origGraphicsEnabled = new Dictionary<Graphic, bool>();
			foreach (var graphic in Target.GetComponentsInChildren<Graphic>())
			{
				_origGraphicsEnabled[graphic] = graphic.enabled;
			}
			
			// Disabled graphics are recorded too, but only ones that were enabled get re-enabled
			// later.
			foreach (var graphic in Target.GetComponentsInChildren<Graphic>())
			{
				graphic.enabled = false;
			}
		}
		
		void RestoreGraphics()
		{
			if (_origGraphicsEnabled != null)
			{
				foreach (var kvp in _origGraphicsEnabled)
				{
					if (kvp.Value)
					{
						kvp.Key.enabled = true;
					}
				}
				
				_origGraphicsEnabled = null;
			}
		}
    }
}
