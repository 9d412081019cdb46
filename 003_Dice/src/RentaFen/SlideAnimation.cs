/*
 * Slides Target in from or out to any edge of a reference rect, which is segueRelativeTo or else
 * the nearest parent Canvas. A normalized slide curve drives anchoredPosition along one axis. The
 * travel distance is measured once, from world corners, and stored as an off-screen start
 * (canvasEdge) plus a span (curveScale). Options send Out to the opposite edge or slow it to half
 * progress. The position written last is applied again if the rect is resized in the same frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
    public class SlideAnimation : MojoAnimation {

        public TransitionEdge edge = TransitionEdge.Left;
        public RectTransform segueRelativeTo = null;
        /// <summary>
        /// Stores the position and frame of the last write, so OnRectTransformDimensionsChange can
        /// restore it.
        /// </summary>
        private Vector2 newAnchoredPos = new Vector2();
        private int lastAnimatedPositionFrame;

        [Tooltip ("When transitioning OUT, should the target be moved off the opposite screen edge from which it entered?")]
        public bool outOppositeDirection = false;

        [Tooltip ("When transitioning OUT, should the target transition at only half speed, so that incoming views will overlay faster than outgoing views disappear?")]
        public bool parallax = false;

        public override IEnumerator Run () {
            TransitionEdge currentEdge = GetCurrentEdge (edge);
            // Each edge maps to its opposite, so an element that entered from the left leaves to
            // the right.
            if (outOppositeDirection && Direction == AnimationDirection.Out) {
                if (currentEdge == TransitionEdge.Left)
                    currentEdge = TransitionEdge.Right;
                else if (currentEdge == TransitionEdge.Right)
                    currentEdge = TransitionEdge.Left;
                else if (currentEdge == TransitionEdge.Bottom)
                    currentEdge = TransitionEdge.Top;
                else
                    currentEdge = TransitionEdge.Bottom;
            }
            AnimationCurve posCurve = Resources.Load<GameObject> ("SlideCurveNormalized").GetComponent<CurveHost> ().curve;
            Vector3[] localCorners = new Vector3[4];
            Target.GetLocalCorners (localCorners);
            Vector3 pos = Target.anchoredPosition;
            float curveScale = 0;
            float canvasEdge = 0;
            RectTransform relativeTo = segueRelativeTo != null ? segueRelativeTo.GetComponent<RectTransform> () : Target.GetComponentInParent<Canvas> ().GetComponent<RectTransform> ();
            Vector3[] relativeToWorldCorners = new Vector3[4];
            relativeTo.GetWorldCorners (relativeToWorldCorners);
            Vector3[] targetWorldCorners = new Vector3[4];
            Target.GetWorldCorners (targetWorldCorners);
            // For each edge, curveScale is the distance that puts Target just past the reference's
            // matching edge, divided by lossyScale to give anchored units. canvasEdge is that
            // off-screen coordinate. Left and Bottom subtract; Right and Top add.
            if (currentEdge == TransitionEdge.Left) {
                curveScale = (targetWorldCorners[2].x - relativeToWorldCorners[0].x) / relativeTo.lossyScale.x;
                canvasEdge = pos.x - curveScale;
            } else if (currentEdge == TransitionEdge.Right) {
                curveScale = (relativeToWorldCorners[2].x - targetWorldCorners[0].x) / relativeTo.lossyScale.x;
                canvasEdge = pos.x + curveScale;
            } else if (currentEdge == TransitionEdge.Bottom) {
                curveScale = (targetWorldCorners[2].y - relativeToWorldCorners[0].y) / relativeTo.lossyScale.y;
                canvasEdge = pos.y - curveScale;
            } else {
                curveScale = (relativeToWorldCorners[2].y - targetWorldCorners[0].y) / relativeTo.lossyScale.y;
                canvasEdge = pos.y + curveScale;
            }
            float elapsed = 0;
            while (elapsed < Duration && !IsDestroyed) {
                float t = elapsed / Duration;
                // Parallax halves progress before the reversal. With elapsed 0.6 of Duration 1, t
                // becomes 0.3 and then 0.7, so an Out run ends near t 0.5 and Target goes only
                // part of the way out.
                if (parallax && Direction == AnimationDirection.Out) {
                    t = t * 0.5f;
                }
                if (Direction == AnimationDirection.Out)
                    t = 1.0f - t;
                // The position is read again so only the animated axis is overwritten.
                pos = Target.anchoredPosition;
                if (currentEdge == TransitionEdge.Left)
                    pos.x = canvasEdge + (posCurve.Evaluate (t) * curveScale);
                else if (currentEdge == TransitionEdge.Right)
                    pos.x = canvasEdge - (posCurve.Evaluate (t) * curveScale);
                else if (currentEdge == TransitionEdge.Bottom)
                    pos.y = canvasEdge + (posCurve.Evaluate (t) * curveScale);
                else
                    pos.y = canvasEdge - (posCurve.Evaluate (t) * curveScale);
                Target.anchoredPosition = pos;
                newAnchoredPos = pos;
                lastAnimatedPositionFrame = Time.frameCount;
                elapsed += Time.deltaTime;
                yield return null;
            }
            End ();
        }

        /// <summary>
        /// A layout pass in the frame of an animated write may move Target, so the animated
        /// position is applied again.
        /// </summary>
        void OnRectTransformDimensionsChange () {
            if (Time.frameCount == lastAnimatedPositionFrame)
                Target.anchoredPosition = newAnchoredPos;
        }
    }
}
