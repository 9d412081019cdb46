/*
 * Switches the camera's culling mask between two serialized layer masks, based on the orientation
 * ScreenManager reports. The mask is applied once in Start and again on every
 * ScreenLayoutChangedEvent until the component is destroyed.
 */
using TorneVik.Client;
using TorneVik.Client.Services;
using UnityEngine;
using TorneVik.Common;

namespace Dice.Client
{
    [RequireComponent(typeof(Camera))]
    public class OrientationCameraLayersMask : MonoBehaviour
    {
        [SerializeField]
        private LayerMask _portraitMask;
        [SerializeField]
        private LayerMask _landscapeMask;

        private Camera _camera;
        private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

        // Set component variables.
        void Start()
        {
            _camera = GetComponent<Camera>();
            UpdateMask();
            // The handler is removed in OnDestroy.
            _layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt => UpdateMask());
        }

        private void OnDestroy()
        {
            DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
        }

        // Update the camera's culling mask according to the screen orientation.
        private void UpdateMask()
        {
            // IsLandscape is read on every call, so the mask follows the current layout rather
            // than the layout at start-up.
            if (CommonServiceFactory.GetService<ScreenManager>().IsLandscape)
            {
                _camera.cullingMask = _landscapeMask;
            }
            else
            {
                _camera.cullingMask = _portraitMask;
            }
        }
    }
}
