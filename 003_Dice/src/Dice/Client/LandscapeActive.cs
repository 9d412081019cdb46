/*
 * Shows or hides this GameObject by screen orientation, keeping it active only when the
 * orientation matches _isActiveInLandscape. Start applies ScreenManager's current orientation and
 * subscribes to ScreenLayoutChangedEvent, and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Common;

namespace Dice.Client
{
    public class LandscapeActive : MonoBehaviour
    {
        [SerializeField] private bool _isActiveInLandscape;

        /// <summary>
        /// Null until the first call, so the first orientation is always applied.
        /// </summary>
        private bool? _isLandscape;
        private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

        void Start()
        {
            this.ChangeActivation(CommonServiceFactory.GetService<ScreenManager>().IsLandscape);
            _layoutChangedHandler = TorneVik.Client.Services.DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt => this.ChangeActivation(evt.IsLandscape));
        }

        void OnDestroy()
        {
            TorneVik.Client.Services.DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
        }

        private void ChangeActivation(bool isLandscape)
        {
            if (!_isLandscape.HasValue || _isLandscape.Value != isLandscape)
            {
                // Deactivating does not destroy the object, so the handler stays registered and a
                // later event can show it again.
                this.gameObject.SetActive(isLandscape == _isActiveInLandscape);
                _isLandscape = isLandscape;
            }
        }
    }
}
