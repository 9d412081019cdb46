/*
 * Switches the camera's viewport rect between the rect it had at Start and _landscapeRect. It
 * applies ScreenManager's current orientation at Start, then follows ScreenLayoutChangedEvent
 * until OnDestroy unregisters the handler.
 */
using UnityEngine;
using TorneVik.Common;

namespace Dice.Client
{
    [RequireComponent(typeof(Camera))]
    public class LandscapeViewport : MonoBehaviour
    {
        [SerializeField] private Rect _landscapeRect;

        private Rect _origRect;
        private Camera _camera;
        private bool _isLandscape;
        private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

        void Start()
        {
            this._camera = this.GetComponent<Camera>();
            // Saved before the first Layout call, so portrait can restore it.
            this._origRect = this._camera.rect;

            var screenManager = CommonServiceFactory.GetService<ScreenManager>();
            this.Layout(screenManager.IsLandscape);

            this._layoutChangedHandler = TorneVik.Client.Services.DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt => this.Layout(evt.IsLandscape));
        }

        void OnDestroy()
        {
            TorneVik.Client.Services.DomainEvents.UnregisterDomainEventHandler(this._layoutChangedHandler);
        }

        private void Layout(bool isLandscape)
        {
            // _isLandscape starts false, so a portrait start keeps the camera's rect, and repeated
            // events for the same orientation change nothing.
            if (_isLandscape != isLandscape)
            {
                _isLandscape = isLandscape;
                this._camera.rect = isLandscape ? _landscapeRect : _origRect;
            }
        }
    }
}
