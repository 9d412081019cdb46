/*
 * Grows or collapses a layout row by driving LayoutElement.preferredHeight and the uniform x/y
 * scale with the same normalized slide curve. A layout therefore closes the gap as the row
 * shrinks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
    public class LayoutHeightAnimation : MojoAnimation {
        float maxHeight = 0;
        Vector2 anchoredPos = new Vector2();
        public override IEnumerator Run () {
            AnimationCurve posCurve = Resources.Load<GameObject> ("SlideCurveNormalized").GetComponent<CurveHost> ().curve;
            LayoutElement layoutElement = GetComponent<LayoutElement> ();
            // The full height is taken only once, while maxHeight is still 0. Later runs reuse it
            // even after an Out run has left preferredHeight small.
            if (maxHeight == 0)
                maxHeight = layoutElement.preferredHeight;
            float elapsed = 0;
            while (elapsed < Duration && !IsDestroyed) {
                float t = elapsed / Duration;
                if (Direction == AnimationDirection.Out)
                    t = 1.0f - t;
                float cur = posCurve.Evaluate (t);
                // A curve value of 0.5 with maxHeight 200 gives height 100 and scale 0.5.
                layoutElement.preferredHeight = cur * maxHeight;
                transform.localScale = new Vector3 (cur, cur, 1.0f);
                elapsed += Time.deltaTime;
                yield return null;
            }
            // Only In snaps to full size; Out keeps the last value it computed.
            if (Direction == AnimationDirection.In && !IsDestroyed) {
                layoutElement.preferredHeight = maxHeight;
                transform.localScale = Vector3.one;
            }
            End ();
        }
    }
}
