/*
 * Pops Target in from the top or bottom of a reference rect, which is segueRelativeTo or else the
 * nearest parent Canvas. It offsets Target's world y by one minus a pulse curve, times the
 * distance needed to clear that edge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
    public class ToastAnimation : MojoAnimation {

        public TransitionEdge edge;
        public RectTransform segueRelativeTo = null;

        public override IEnumerator Run () {
            TransitionEdge currentEdge = GetCurrentEdge (edge);
            AnimationCurve yPosCurve = Resources.Load<GameObject> ("PulseCurveNormalized").GetComponent<CurveHost> ().curve;
            Vector3 origPos = Target.position;
            Vector3 pos = origPos;
            RectTransform relativeTo = segueRelativeTo != null ? segueRelativeTo.GetComponent<RectTransform> () : Target.GetComponentInParent<Canvas> ().GetComponent<RectTransform> ();
            Vector3[] relativeToWorldCorners = new Vector3[4];
            relativeTo.GetWorldCorners (relativeToWorldCorners);
            Vector3[] targetWorldCorners = new Vector3[4];
            Target.GetWorldCorners (targetWorldCorners);
            float curveScale = 0;
            // Top measures from Target's bottom (corner [0]) up to the reference's top (corner
            // [1]). Any other edge gives the negative distance from Target's top down to the
            // reference's bottom.
            if (currentEdge == TransitionEdge.Top)
                curveScale = relativeToWorldCorners[1].y - targetWorldCorners[0].y;
            else
                curveScale = -(targetWorldCorners[1].y - relativeToWorldCorners[0].y);
            curveScale /= relativeTo.lossyScale.y;
            float elapsed = 0;
            while (elapsed < Duration && !IsDestroyed) {
                float t = elapsed / Duration;
                if (Direction == AnimationDirection.Out)
                    t = 1.0f - t;
                // A curve value of 1 leaves Target at its start; with curveScale 500 and a curve
                // value of 0.2, Target sits 400 above its start. The position is not restored
                // after the loop.
                pos.y = origPos.y + ((1.0f - yPosCurve.Evaluate (t)) * curveScale);
                Target.position = pos;
                elapsed += Time.deltaTime;
                yield return null;
            }
            End ();
        }
    }
}
