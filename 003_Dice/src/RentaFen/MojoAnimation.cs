/*
 * Base class for the coroutine-driven UI animations. A subclass implements Run, reading Target,
 * Direction and Duration, and calls End when it finishes. End sets IsFinished and clears
 * RunAnimationRoutine. Begin clears IsFinished before a run. OnDestroy raises IsDestroyed, which
 * every subclass loop checks, and stops the stored coroutine if one is set. The protected helpers
 * mirror a transition edge, add mesh effects to every Graphic under a target and find an edge
 * point in local space.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
    public abstract class MojoAnimation : MonoBehaviour {
        private bool isFinished = false;
        bool _isDestroyed = false;
        /// <summary>
        /// Reusable buffer for GetLocalEdgeOrigin, so that method allocates no array per call.
        /// </summary>
        Vector3[] localCorners = new Vector3[4];

        /// <summary>
        /// Handle of the running Run coroutine, assigned from outside; End sets it back to null.
        /// </summary>
        public Coroutine RunAnimationRoutine { get; set; }

        public abstract IEnumerator Run ();
        public virtual void Begin () {
            isFinished = false;
        }

        protected virtual void End () {
            isFinished = true;
            RunAnimationRoutine = null;
        }

        public RectTransform Target { get; set; }
        public AnimationDirection Direction { get; set; }
        public float Duration { get; set; }
        public bool ReverseEdge { get; set; }

        protected bool IsDestroyed {
            get { return _isDestroyed; }
        }

        /// <summary>
        /// With ReverseEdge set, returns the opposite edge: Bottom and Top swap, Left gives Right,
        /// and any other value gives Left.
        /// </summary>
        protected TransitionEdge GetCurrentEdge (TransitionEdge orig) {
            TransitionEdge edge = TransitionEdge.Bottom;
            if (ReverseEdge) {
                if (orig == TransitionEdge.Bottom) {
                    edge = TransitionEdge.Top;
                } else if (orig == TransitionEdge.Top) {
                    edge = TransitionEdge.Bottom;
                } else if (orig == TransitionEdge.Left) {
                    edge = TransitionEdge.Right;
                } else {
                    edge = TransitionEdge.Left;
                }
            } else {
                edge = orig;
            }
            return edge;
        }

        public bool IsFinished {
            get { return isFinished; }
        }

        /// <summary>
        /// Adds one effect of type T per GameObject that holds a Graphic, including inactive
        /// children. A GameObject is skipped if it was already seen in this call. Every Graphic
        /// still goes into targetGraphics, so callers can mark all of them dirty.
        /// </summary>
        protected void InstallVertexEffect<T> (GameObject target, List<T> installedEffects, List<Graphic> targetGraphics) where T : BaseMeshEffect {
            HashSet<GameObject> seenGraphics = new HashSet<GameObject> ();
            Graphic[] graphics = target.GetComponentsInChildren<Graphic> (true);
            foreach (Graphic g in graphics) {
                if (!seenGraphics.Contains (g.gameObject)) {
                    T effect = g.gameObject.AddComponent<T> ();
                    installedEffects.Add (effect);
                    seenGraphics.Add (g.gameObject);
                }
                targetGraphics.Add (g);
            }
        }

        /// <summary>
        /// Starts from the rect's centre and moves only one axis to the chosen edge. Corners run
        /// bottom-left, top-left, top-right, bottom-right. For a rect from (-50,-20) to (50,20),
        /// Top gives (0,20,0). An unmatched edge returns the centre.
        /// </summary>
        protected Vector3 GetLocalEdgeOrigin (RectTransform xform, TransitionEdge edge) {
            const int BEGIN_Y = 0;
            const int BEGIN_X = 0;
            xform.GetLocalCorners (localCorners);
            Vector3 localOrigin = (localCorners[0] + localCorners[2]) * 0.5f;
            if (edge == TransitionEdge.Top)
                localOrigin.y = localCorners[BEGIN_Y + 1].y;
            else if (edge == TransitionEdge.Bottom)
                localOrigin.y = localCorners[BEGIN_Y].y;
            else if (edge == TransitionEdge.Right)
                localOrigin.x = localCorners[BEGIN_X + 2].x;
            else if (edge == TransitionEdge.Left)
                localOrigin.x = localCorners[BEGIN_X].x;
            return localOrigin;
        }

        /// <summary>
        /// Raises the flag before stopping the coroutine, so Run loops stop and skip their final
        /// writes.
        /// </summary>
        protected virtual void OnDestroy () {
            _isDestroyed = true;
            if (RunAnimationRoutine != null)
                StopCoroutine (RunAnimationRoutine);
        }
    }
}
