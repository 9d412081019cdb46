/*
 * Switches this RectTransform between a portrait pair and a landscape pair of corner offsets. The
 * offsets are applied once on Start and again on each ScreenLayoutChangedEvent, until OnDestroy
 * unregisters the handler.
 */
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
    using UnityEngine;

    /// <summary>
    /// Changes viewmodel sizing based on screen orientation.
    /// </summary>
    public class OrientationSizer : MonoBehaviour
    {
        /// <summary>
        /// portrait Offset min anchoring
        /// </summary>
        [SerializeField] private Vector2 _offsetMinPortrait;

        /// <summary>
        /// portrait Offset max anchoring
        /// </summary>
        [SerializeField] private Vector2 _offsetMaxPortrait;

        /// <summary>
        /// landscape Offset min anchoring
        /// </summary>
        [SerializeField] private Vector2 _offsetMinLandscape;

        /// <summary>
        /// landscape Offset max anchoring
        /// </summary>
        [SerializeField] private Vector2 _offsetMaxLandscape;

        private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

        #region Mono Lifecycle

        private void Start()
        {
            UpdateSizeDelta();
            _layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt => UpdateSizeDelta());
        }

        private void OnDestroy()
        {
            DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
        }

        #endregion // Mono Lifecycle

        /// <summary>
        /// Reads the orientation from ScreenManager on each call. offsetMin moves the lower-left
        /// corner and offsetMax the upper-right corner relative to the anchors. With stretched
        /// anchors, offsetMin (10,20) and offsetMax (-10,-20) inset the rect by 10 units on the
        /// left and right and by 20 at the top and bottom.
        /// </summary>
        private void UpdateSizeDelta()
        {
            if (CommonServiceFactory.GetService<ScreenManager>().IsLandscape)
            {
                this.GetComponent<RectTransform>().offsetMin = _offsetMinLandscape;
                this.GetComponent<RectTransform>().offsetMax = _offsetMaxLandscape;
            }
            else
            {
                this.GetComponent<RectTransform>().offsetMin = _offsetMinPortrait;
                this.GetComponent<RectTransform>().offsetMax = _offsetMaxPortrait;
            }
        }
    }
}
