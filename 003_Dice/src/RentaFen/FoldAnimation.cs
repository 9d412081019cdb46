/*
 * Animates a UI element folding about its horizontal midline by adding a FoldVertexEffect to the
 * GameObject of each Graphic under Target and advancing each effect's rot every frame. The meshes
 * are marked dirty each frame so the effects run again with the new angle. At the end, rot is set
 * to 0 and the effects are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
    public class FoldAnimation : MojoAnimation {

        public override IEnumerator Run () {
            List<FoldVertexEffect> installedEffects = new List<FoldVertexEffect> ();
            List<Graphic> targetGraphics = new List<Graphic> ();
            Vector3[] localCorners = new Vector3[4];
            Target.GetLocalCorners (localCorners);
            // Midpoint of the rect's height, averaged from the bottom-left corner [0] and the
            // top-right corner [2].
            float halfY = (localCorners[0].y + localCorners[2].y) * 0.5f;
            InstallVertexEffect (Target.gameObject, installedEffects, targetGraphics);
            foreach (FoldVertexEffect f in installedEffects) {
                f.halfY = halfY;
                f.isFrom = Direction == AnimationDirection.Out;
                // Only effects on child objects get Target as effectParent; the effect on Target
                // itself keeps its own value.
                if (f.GetComponent<RectTransform> () != Target) {
                    f.effectParent = Target;
                }
            }
            // Degrees per second, so rot moves about 90 over Duration: for example, Duration 0.5
            // gives 180 per second.
            float rotAmount = 90 / Duration;
            float elapsed = Duration;
            // For In, the fold starts at -90 and rises toward 0.
            if (Direction == AnimationDirection.In) {
                foreach (FoldVertexEffect f in installedEffects) {
                    f.rot = -90;
                }
                foreach (Graphic g in targetGraphics) {
                    g.SetVerticesDirty ();
                }
            }
            while (elapsed > 0 && !IsDestroyed) {
                elapsed -= Time.deltaTime;
                foreach (Graphic g in targetGraphics) {
                    g.SetVerticesDirty ();
                }
                foreach (FoldVertexEffect f in installedEffects) {
                    f.rot += rotAmount * Time.deltaTime;
                }
                yield return null;
            }
            // Snaps to 0 so the last frame does not overshoot or fall short. The meshes are marked
            // dirty again after Destroy so they are rebuilt without the effects.
            if (!IsDestroyed) {
                foreach (FoldVertexEffect f in installedEffects) {
                    f.rot = 0;
                }
                foreach (Graphic g in targetGraphics) {
                    g.SetVerticesDirty ();
                }
                foreach (FoldVertexEffect f in installedEffects) {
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
