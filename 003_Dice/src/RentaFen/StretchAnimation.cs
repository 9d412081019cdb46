/*
 * Squashes and stretches Target with a spring curve. The curve value is added to the x scale, and
 * a quarter of it is taken from the y scale. The original scale is restored at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
    public class StretchAnimation : MojoAnimation {

        public override IEnumerator Run () {
            AnimationCurve curve = Resources.Load<GameObject> ("SpringCurveNormalized").GetComponent<CurveHost> ().curve;
            Vector3 origScale = Target.localScale;
            Vector3 scale = origScale;
            float elapsed = 0;
            while (elapsed < Duration && !IsDestroyed) {
                float t = elapsed / Duration;
                if (Direction == AnimationDirection.Out)
                    t = 1.0f - t;
                float curVal = curve.Evaluate (t);
                // With origScale 1 and a curve value of 0.4, x becomes 1.4 and y becomes 0.9. The
                // z scale stays unchanged.
                scale.x = origScale.x + curVal;
                scale.y = origScale.y - (curVal * 0.25f);
                Target.localScale = scale;
                elapsed += Time.deltaTime;
                yield return null;
            }
            // Restores the scale for both directions unless the component was destroyed.
            if (!IsDestroyed) {
                Target.localScale = origScale;
            }
            End ();
        }
    }
}
