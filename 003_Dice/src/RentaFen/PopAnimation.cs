/*
 * Pulses Target's scale through a normalized curve, multiplying each axis of the starting scale.
 * The scale goes back to the start when the run ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
    public class PopAnimation : MojoAnimation {

        public override IEnumerator Run () {
            AnimationCurve scaleCurve = Resources.Load<GameObject> ("PulseCurveNormalized").GetComponent<CurveHost> ().curve;
            Vector3 origScale = Vector3.one;
            // Target may be null; the timing still runs but nothing is scaled.
            if (Target != null)
                origScale = Target.localScale;
            Vector3 scale = origScale;
            float elapsed = 0;
            while (elapsed < Duration && !IsDestroyed) {
                float t = elapsed / Duration;
                if (Direction == AnimationDirection.Out)
                    t = 1.0f - t;
                float curScale = scaleCurve.Evaluate (t);
                // Keeps the scale at least 5% of the original, even where the curve reaches zero
                // or goes below it.
                if (curScale < 0.05f)
                    curScale = 0.05f;
                scale.x = curScale * origScale.x;
                scale.y = curScale * origScale.y;
                scale.z = curScale * origScale.z;
                if (Target != null)
                    Target.localScale = scale;
                elapsed += Time.deltaTime;
                yield return null;
            }
            // Restores the original scale for both directions.
            if (!IsDestroyed) {
                if (Target != null)
                    Target.localScale = origScale;
            }
            End ();
        }

    }
}
