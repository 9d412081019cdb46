/*
 * Wipes Target as if it were hinged at one edge, turning its vertices through 90 degrees. Run sets
 * up RotateVertexEffect components across the target's hierarchy through InstallVertexEffect and
 * gives them a shared origin and axis. It eases a single rotation with SmoothDamp over Duration
 * and marks the graphics' vertices dirty each frame so they redraw. At the end it removes the
 * effects and calls End.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace RentaFen
{
	public class WipeAnimation : MojoAnimation
	{
		public TransitionEdge edge;

		public WipeAnimation()
		{
		}

		[UsedImplicitly]
		public override IEnumerator Run()
		{
			TransitionEdge transitionEdge = this.GetCurrentEdge(this.edge);

			float angularVelocity = 0.0F;
			var rotators = new List<RotateVertexEffect>();
			var effectedGraphics = new List<Graphic>();
		
			// Forward runs rotate from 0 to -90 degrees and Out runs from -90 back to 0, so Out
			// retraces the forward motion.
			float rot = (this.Direction != AnimationDirection.Out) ? 0f : -90f;
			var     rotateOrigin = this.GetLocalEdgeOrigin(this.Target, transitionEdge);
			var     axis         = Vector3.zero;

			// Top and bottom edges hinge about the x axis; left and right edges hinge about the y
			// axis.
			if (transitionEdge == TransitionEdge.Top || transitionEdge == TransitionEdge.Bottom)
			{
				axis = Vector3.right;
			}
			else
			{
				axis = Vector3.up;
			}
		
			this.InstallVertexEffect(this.Target.gameObject, rotators, effectedGraphics);
			foreach (RotateVertexEffect rotateVertexEffect in rotators)
			{
				rotateVertexEffect.rotateOrigin = rotateOrigin;
				rotateVertexEffect.axis = axis;

				// Effects on child objects get Target as effectParent; the effect on Target itself
				// does not.
				if (rotateVertexEffect.GetComponent<RectTransform>() != this.Target)
				{
					rotateVertexEffect.effectParent = this.Target;
				}
			}
		
			float destRotation = (this.Direction != AnimationDirection.Out) ? -90f : 0f;
			float duration = this.Duration;
			while (duration > 0f && !this.IsDestroyed)
			{
				duration -= Time.deltaTime;
				// The remaining time is used as smoothTime, so it shrinks each frame and the
				// rotation converges on destRotation by the final frame.
				if (duration <= 0f)
				{
					duration = 0f;
				}
			
				rot = Mathf.SmoothDamp(rot, destRotation, ref angularVelocity, duration);

				foreach (Graphic g in effectedGraphics)
				{
					g.SetVerticesDirty();
				}
			
				foreach (RotateVertexEffect transformer in rotators)
				{
					transformer.rot = rot;
				}

				yield return null;
			}

			// If the animation is destroyed mid-run, the effects are left in place, but End is
			// still called.
			if (!this.IsDestroyed)
			{
				foreach (RotateVertexEffect RotateVertexEffect in rotators)
				{
					Object.Destroy(RotateVertexEffect);
				}
			
				foreach (Graphic graphic in effectedGraphics)
				{
					graphic.SetVerticesDirty();
				}
			}

			this.End();
		}
	}
}
