/*
 * Switches a RectTransform's anchors between a portrait set and a landscape set whenever a
 * ScreenLayoutChangedEvent arrives. The portrait anchors are whatever the RectTransform has at
 * Start, while the landscape ones come from the inspector. The handler is registered in Start and
 * removed in OnDestroy through the stored reference.
 */
using Dice.Client;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
    public class Dock : MonoBehaviour
    {
        #region Properties

        [SerializeField]
        private Vector2 _anchorMinLandscape;
        [SerializeField]
        private Vector2 _anchorMaxLandscape;
        private Vector2 _anchorMinPortrait;
        private Vector2 _anchorMaxPortrait;

        #endregion Properties

        #region Private Members

        private RectTransform _rectTransform;
        /// <summary>
        /// Starts false, so the object counts as portrait until told otherwise, and a portrait
        /// event at startup changes nothing.
        /// </summary>
        private bool _isLandscape = false;
        private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;
        
        #endregion Private Members

        #region MonoBehaviour

        private void Start()
        {
            _rectTransform = GetComponent<RectTransform>();
            _anchorMinPortrait = _rectTransform.anchorMin;
            _anchorMaxPortrait = _rectTransform.anchorMax;

            // The handler is removed in OnDestroy.
            _layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(
                (ScreenLayoutChangedEvent evt) => this.Layout(evt.IsLandscape));
        }

        private void OnDestroy()
        {
            DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
        }

        #endregion MonoBehaviour

        #region Private Methods

        private void Layout(bool isLandscape)
        {
            if (_isLandscape != isLandscape)
            {
                _rectTransform.anchorMin = isLandscape ? _anchorMinLandscape : _anchorMinPortrait;
                _rectTransform.anchorMax = isLandscape ? _anchorMaxLandscape : _anchorMaxPortrait;
                // Zeroing sizeDelta makes the rect fill exactly the area between the new anchors.
                _rectTransform.sizeDelta = Vector2.zero;
                _isLandscape = isLandscape;
            }
        }

        #endregion Private Methods
    }
}
