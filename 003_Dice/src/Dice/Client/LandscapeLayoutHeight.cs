/*
 * Switches the LayoutElement's preferred height between its value at Start and _landscapeHeight as
 * orientation changes. Start records the original height, applies ScreenManager's current
 * orientation, then follows ScreenLayoutChangedEvent until OnDestroy unregisters.
 */
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Common;

namespace Dice.Client
{
    [RequireComponent(typeof(LayoutElement))]
    public class LandscapeLayoutHeight : MonoBehaviour
    {
        [SerializeField] private float _landscapeHeight;

        private float _origHeight;
        private bool _isLandscape;
        private LayoutElement _layoutElement;
        private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

        void Start()
        {
            this._layoutElement = this.GetComponent<LayoutElement>();
            // Read before the first ChangeHeight, so returning to portrait restores it.
            this._origHeight = this._layoutElement.preferredHeight;

            var screenManager = CommonServiceFactory.GetService<ScreenManager>();
            this.ChangeHeight(screenManager.IsLandscape);

            this._layoutChangedHandler = TorneVik.Client.Services.DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt => this.ChangeHeight(evt.IsLandscape));
        }

        void OnDestroy()
        {
            TorneVik.Client.Services.DomainEvents.UnregisterDomainEventHandler(this._layoutChangedHandler);
        }

        private void ChangeHeight(bool isLandscape)
        {
            // _isLandscape starts false, so a portrait start changes nothing, and repeated events
            // for the same orientation are ignored.
            if (_isLandscape != isLandscape)
            {
                this._layoutElement.preferredHeight = isLandscape ? _landscapeHeight : _origHeight;
                _isLandscape = isLandscape;
            }
        }
    }
}
