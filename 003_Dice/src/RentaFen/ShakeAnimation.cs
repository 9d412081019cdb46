/*
 * Jiggles Target sideways about its starting world position, adding a normalized shake curve
 * scaled by a tenth of the rect width. y and z stay fixed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
    public class ShakeAnimation : MojoAnimation {

        public override IEnumerator Run () {
            AnimationCurve posCurve = Resources.Load<GameObject> ("ShakeCurveNormalized").GetComponent<CurveHost> ().curve;
            Vector3 pos = Target.position;
            Vector3 origPos = pos;
            // A width of 200 gives an amplitude of 20, so a curve value of -1 moves Target 20
            // units left.
            float curveScale = Target.rect.width * 0.1f;
            float elapsed = 0;
            while (elapsed < Duration && !IsDestroyed) {
                float t = elapsed / Duration;
                if (Direction == AnimationDirection.Out)
                    t = 1.0f - t;
                // Nothing is restored after the loop; x stays at the last computed value.
                pos.x = origPos.x + (posCurve.Evaluate (t) * curveScale);
                Target.position = pos;
                elapsed += Time.deltaTime;
                yield return null;
            }
            End ();
        }
    }
}
