/*
 * Flips the target's graphics 90 degrees about one edge through the RotateVertexEffect components
 * gathered by InstallVertexEffect. Each frame eases the angle, passes it to every effect and marks
 * the vertices dirty so the meshes rebuild. At the end the effects are destroyed and the meshes
 * rebuilt without them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;



namespace RentaFen
{
    public class FlipAnimation : MojoAnimation
    {
        public TransitionEdge edge;

		public override IEnumerator Run()
		{
			var currentEdge = GetCurrentEdge(edge);
			var rotateVertexEffects = new List<RotateVertexEffect>();
			var graphics = new List<Graphic>();
			
			// In starts edge-on at −90 and eases to 0. Out starts flat at 0 and eases to 90.
			float rot = (Direction == AnimationDirection.In) ? -90 : 0;
			float smoothVelocity = 0;
			Vector3 rotateOrigin = GetLocalEdgeOrigin(Target, currentEdge);
			Vector3 axis = Vector3.zero;
			
			// Top and bottom edges turn about the horizontal axis, and side edges about the
			// vertical one.
			if (currentEdge == TransitionEdge.Top ||
			    currentEdge == TransitionEdge.Bottom)
			{
				axis = Vector3.right;
			}
			else
			{
				axis = Vector3.up;
			}
			
			InstallVertexEffect(Target.gameObject, rotateVertexEffects, graphics);
			foreach (var rvf in rotateVertexEffects)
			{
				rvf.rotateOrigin = rotateOrigin;
				rvf.axis = axis;
				
				if (rvf.GetComponent<RectTransform>() != Target)
				{
					rvf.effectParent = Target;
				}
			}
			
			float duration = Duration;
			while (duration > 0 && !IsDestroyed)
			{
				duration -= Time.deltaTime;
				if (duration < 0)
				{
					duration = 0;
				}
				
				// The remaining time is passed as the smooth time, so the angle closes in as time
				// runs out and lands on the target once it reaches 0.
				rot = Mathf.SmoothDamp(rot,
				                       (Direction == AnimationDirection.In) 
				                       	? 0 
				                       	: 90,
				                       ref smoothVelocity,
				                       duration);
				
				foreach (var graphic in graphics)
				{
					graphic.SetVerticesDirty();
				}
				
                foreach (var rvf in rotateVertexEffects)
                {
    				rvf.rot = rot;
                }
				
                yield return null;
            }

			if (!IsDestroyed)
			{
				foreach (RotateVertexEffect effect in rotateVertexEffects)
	            {
	                Destroy(effect);
				}

	            foreach (var graphic in graphics)
	            {
	                graphic.SetVerticesDirty();
	            }
            }
            End();
		}
    }
}
