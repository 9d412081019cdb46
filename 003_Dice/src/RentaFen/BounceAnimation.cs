/*
 * Moves the target vertically along a normalized bounce curve scaled to its distance from the top
 * or bottom of a reference rect, which is segueRelativeTo or the parent Canvas. Out plays the
 * curve backwards.
 */
using UnityEngine;
using System.Collections;

namespace RentaFen
{
    public class BounceAnimation : MojoAnimation
    {
        public RectTransform segueRelativeTo;
        public TransitionEdge edge;

		public override IEnumerator Run()
        {
			TransitionEdge currentEdge = GetCurrentEdge(edge);
			AnimationCurve yPosCurve = Resources.Load<GameObject>("BounceCurveNormalized").GetComponent<CurveHost>().curve;
			Vector3 origPos = Target.anchoredPosition;
			Vector3 pos = origPos;
			
			var relativeTo = (segueRelativeTo != null) ? segueRelativeTo.GetComponent<RectTransform>() : Target.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
			Vector3[] relativeToWorldCorners = new Vector3[4];
			relativeTo.GetWorldCorners(relativeToWorldCorners);
			Vector3[] targetWorldCorners = new Vector3[4];
			Target.GetWorldCorners(targetWorldCorners);
			
			float curveScale = 0;
			if (currentEdge == TransitionEdge.Top)
			{
				// GetWorldCorners gives bottom-left, top-left, top-right, bottom-right, so from
				// Top the scale is the reference top minus the target bottom, e.g. 900 − 100 =
				// 800.
				curveScale = relativeToWorldCorners[1].y - targetWorldCorners[0].y;
			}
			else
			{
				curveScale = -(targetWorldCorners[1].y - relativeToWorldCorners[0].y);
			}
			// Converts the world distance to unscaled units; 800 at scale 2 gives 400.
			curveScale /= relativeTo.lossyScale.y;
			
			var elapsed = 0f;
			while (elapsed < Duration && !IsDestroyed)
			{
				var normalizedTime = elapsed / Duration;
				
				if (Direction == AnimationDirection.Out)
				{
					normalizedTime = 1 - normalizedTime;
				}
				// Each frame offsets from the original position rather than accumulating.
				pos.y = origPos.y + yPosCurve.Evaluate(normalizedTime) * curveScale;
				Target.anchoredPosition = pos;
				
				elapsed += Time.deltaTime;
				yield return null;
			}
			
			End();
		}
	}
}
