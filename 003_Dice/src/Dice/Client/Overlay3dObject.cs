using UnityEngine;

namespace Dice.Client
{
    /// <summary>
    /// Overlays a 3d object to stay defined distance from the main camera, positioned in
    /// line with another
    /// </summary>
    public class Overlay3dObject : MonoBehaviour
    {
        /// <summary>
        /// The distance from the camera that this object will maintain, while staying
        /// visually in line with the target
        /// </summary>
        [SerializeField, Tooltip("The distance from the camera that this object will maintain, while staying visually in line with the target")] private float _distanceFromCamera;

        /// <summary>
        /// The object to stay aligned with
        /// </summary>
        [Tooltip("The object to stay aligned with"), SerializeField] private Transform _targetObject;

        /// <summary>
        /// LateUpdate runs after the target and camera have moved this frame, so the overlay does
        /// not lag a frame behind.
        /// </summary>
        private void LateUpdate()
        {
            if (_targetObject != null)
            {
                // The direction is normalized, so only the target's bearing matters; its distance
                // is replaced by _distanceFromCamera.
                Vector3 visualVector = (_targetObject.position - Camera.main.transform.position).normalized;

                transform.position = Camera.main.transform.position + visualVector * _distanceFromCamera;                
            }
        }
    }
}
