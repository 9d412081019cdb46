/*
 * Slides Target horizontally in from or out to the left or right edge of a reference rect, which
 * is segueRelativeTo or else the nearest parent Canvas. The position follows an arrive curve. At
 * the same time, a ScreechVertexEffect on each Graphic gets an inclination from a second curve,
 * and it is mirrored for the right side. The root's local top, bottom and height are given to
 * every effect once. The meshes are marked dirty each frame, and the effects are removed at the
 * end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
    public class ScreechAnimation : MojoAnimation {

        public TransitionEdge edge = TransitionEdge.Left;
        public RectTransform segueRelativeTo = null;
        [Tooltip ("When transitioning OUT, should the target be moved off the opposite screen edge from which it entered?")]
        public bool outOppositeDirection = false;

        public override IEnumerator Run () {
            TransitionEdge currentEdge = GetCurrentEdge (edge);
            // Any edge other than Left becomes Left here, and the code below treats every edge
            // that is not Left as the right side.
            if (Direction == AnimationDirection.Out && outOppositeDirection) {
                if (currentEdge == TransitionEdge.Left)
                    currentEdge = TransitionEdge.Right;
                else
                    currentEdge = TransitionEdge.Left;
            }
            List<ScreechVertexEffect> installedEffects = new List<ScreechVertexEffect> ();
            List<Graphic> targetGraphics = new List<Graphic> ();
            AnimationCurve arriveCurve = Resources.Load<GameObject> ("ArriveCurveNormalized").GetComponent<CurveHost> ().curve;
            AnimationCurve inclineCurve = Resources.Load<GameObject> ("ScreechCurveNormalized").GetComponent<CurveHost> ().curve;
            Vector3[] localCorners = new Vector3[4];
            Target.GetLocalCorners (localCorners);
            // Top comes from the top-right corner [2] and bottom from the bottom-left corner [0],
            // in Target's local space.
            float rootTop = localCorners[2].y;
            float rootBottom = localCorners[0].y;
            InstallVertexEffect (Target.gameObject, installedEffects, targetGraphics);
            foreach (ScreechVertexEffect f in installedEffects) {
                f.rootTop = rootTop;
                f.rootBottom = rootBottom;
                f.rootHeight = rootTop - rootBottom;
                f.rootHeightFourth = f.rootHeight * 0.25f;
                f.isFrom = Direction == AnimationDirection.Out;
                if (f.GetComponent<RectTransform> () != Target) {
                    f.effectParent = Target;
                }
            }
            Vector3 pos = Target.anchoredPosition;
            float curveScale = 0;
            float canvasEdge = 0;
            // With no segueRelativeTo, the nearest Canvas above Target is used.
            RectTransform relativeTo = segueRelativeTo != null ? segueRelativeTo.GetComponent<RectTransform> () : Target.GetComponentInParent<Canvas> ().GetComponent<RectTransform> ();
            Vector3[] relativeToWorldCorners = new Vector3[4];
            relativeTo.GetWorldCorners (relativeToWorldCorners);
            Vector3[] targetWorldCorners = new Vector3[4];
            Target.GetWorldCorners (targetWorldCorners);
            // curveScale is the world distance, converted to the reference's units, that moves
            // Target's right edge onto the reference's left edge. For example, with the target at
            // world x 100..300, the reference at 0..800 and scale 1, curveScale is 300 and
            // canvasEdge is pos.x - 300, which is fully off screen.
            if (currentEdge == TransitionEdge.Left) {
                curveScale = (targetWorldCorners[2].x - relativeToWorldCorners[0].x) / relativeTo.lossyScale.x;
                canvasEdge = pos.x - curveScale;
            } else {
                curveScale = (relativeToWorldCorners[2].x - targetWorldCorners[0].x) / relativeTo.lossyScale.x;
                canvasEdge = pos.x + curveScale;
            }
            float elapsed = 0;
            while (elapsed < Duration && !IsDestroyed) {
                float t = elapsed / Duration;
                if (Direction == AnimationDirection.Out)
                    t = 1.0f - t;

                foreach (Graphic g in targetGraphics) {
                    g.SetVerticesDirty ();
                }
                // The inclination is negated for the right edge, so the lean mirrors the direction
                // of travel.
                foreach (ScreechVertexEffect f in installedEffects) {
                    f.inclination = inclineCurve.Evaluate (t);
                    if (currentEdge != TransitionEdge.Left)
                        f.inclination = -f.inclination;
                }
                // The position is read again each frame, so only x is written and any y set
                // elsewhere is kept. A curve value of 1 puts x back at its start.
                pos = Target.anchoredPosition;
                if (currentEdge == TransitionEdge.Left)
                    pos.x = canvasEdge + (arriveCurve.Evaluate (t) * curveScale);
                else
                    pos.x = canvasEdge - (arriveCurve.Evaluate (t) * curveScale);
                Target.anchoredPosition = pos;
                elapsed += Time.deltaTime;
                yield return null;
            }
            // No final position is set; Target stays where the last frame put it.
            if (!IsDestroyed) {
                foreach (ScreechVertexEffect f in installedEffects) {
                    Destroy (f);
                }
                foreach (Graphic g in targetGraphics) {
                    g.SetVerticesDirty ();
                }
            }
            End ();
        }
    }
}
