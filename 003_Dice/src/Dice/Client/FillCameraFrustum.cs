/*
 * Once at start, scales this object to cover the orthographic view of the camera on it or a
 * parent. Height is twice orthographicSize, and width follows the aspect of the render texture, or
 * of the screen when there is none.
 */
using UnityEngine;

namespace Dice.Client {
    public class FillCameraFrustum : MonoBehaviour {
        private void Start() {
            var camera = GetComponentInParent<Camera>();
            if (camera == null) {
                Debug.LogWarning("No camera found to fill", this);
                return;
            }
            var height = camera.orthographicSize * 2;
            var width = (camera.targetTexture != null)
                ? height * camera.targetTexture.width / camera.targetTexture.height
                : height * Screen.width / Screen.height;
            transform.localScale = new Vector3(width, height, 0.1f);
        }
    }
}
