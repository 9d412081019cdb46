/*
 * Rocks Target like a hanging sign by rotating it about the z axis around a point above its
 * position. The angle is the spring curve times 20 degrees.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
    public class SwingAnimation : MojoAnimation {

        public override IEnumerator Run () {
            AnimationCurve curve = Resources.Load<GameObject> ("SpringCurveNormalized").GetComponent<CurveHost> ().curve;
            Vector3 origEulers = Target.localEulerAngles;
            // The pivot is rect.max.y above the world position, along world up.
            Vector3 origin = Target.position + (Vector3.up * Target.rect.max.y);
            Vector3 origPosition = Target.position;
            float elapsed = 0;
            while (elapsed < Duration && !IsDestroyed) {
                float t = elapsed / Duration;
                if (Direction == AnimationDirection.Out)
                    t = 1.0f - t;
                // Position and rotation are reset before each RotateAround, so the rotation
                // follows the curve and does not build up from frame to frame. Nothing is restored
                // after the loop.
                Target.transform.position = origPosition;
                Target.localEulerAngles = origEulers;
                Target.RotateAround (origin, Vector3.forward, curve.Evaluate (t) * 20.0f);
                elapsed += Time.deltaTime;
                yield return null;
            }
            End ();
        }
    }
}
