/*
 * Switches this transform's local scale between its value at Start and a uniform landscape scale.
 * Start applies ScreenManager's current orientation and then follows ScreenLayoutChangedEvent
 * until OnDestroy unregisters.
 */
using UnityEngine;
using TorneVik.Common;

namespace Dice.Client
{
    public class LandscapeScale : MonoBehaviour
    {
        [SerializeField] private float _landscapeScale;

        private Vector3 _origScale;
        private bool _isLandscape;
        private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

        void Start()
        {
            // Captured before ChangeScale runs, so portrait can restore it.
            this._origScale = this.transform.localScale;

            var screenManager = CommonServiceFactory.GetService<ScreenManager>();
            this.ChangeScale(screenManager.IsLandscape);

            this._layoutChangedHandler = TorneVik.Client.Services.DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt => this.ChangeScale(evt.IsLandscape));
        }

        void OnDestroy()
        {
            TorneVik.Client.Services.DomainEvents.UnregisterDomainEventHandler(this._layoutChangedHandler);
        }

        private void ChangeScale(bool isLandscape)
        {
            // _isLandscape starts false, so a portrait start leaves the scale untouched.
            if (_isLandscape != isLandscape)
            {
                // Landscape sets x and y to _landscapeScale but z to 1, so for example 0.8 gives
                // (0.8, 0.8, 1).
                this.transform.localScale = isLandscape ? new Vector3(_landscapeScale, _landscapeScale, 1) : _origScale;
                _isLandscape = isLandscape;
            }
        }
    }
}
