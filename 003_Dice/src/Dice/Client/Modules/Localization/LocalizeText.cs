using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;

namespace Dice.Client.Modules.Localization
{
    /// <summary>
    /// Replaces the text of a sibling Text with the localized value for localizationKey.
    /// </summary>
    public class LocalizeText : MonoBehaviour
    {
        [SerializeField]
        private string localizationKey;

        /// <summary>
        /// Optional. Gets passed to LocalizeDirect service when doesn't exist the Key/Value, to add context to the strings.
        /// </summary>
        [SerializeField]
        private string localizationContext;

        private Text _text;

        private IDomainEventHandler<LocalizationsUpdatedEvent> _localizationsHandler;

        // returns the localization key for this LocalizeText component
        public string LocalizationKey
        {
            get
            {
                return localizationKey;
            }
        }

        /// <summary>
        /// Returns the localization context for this LocalizeText component
        /// </summary>
        public string LocalizationContext
        {
            get
            {
                return localizationContext;
            }
        }

        // Use this for initialization
        void Start()
        {
            // When there is no Text, UpdateText does nothing.
            _text = GetComponent<Text>();
            UpdateText();

            // Reapplies the text after overrides load or the language changes.
            _localizationsHandler = DomainEvents.RegisterDomainEventHandler<LocalizationsUpdatedEvent>((evt) => { UpdateText(); });
        }

        void OnDestroy()
        {
            DomainEvents.UnregisterDomainEventHandler(_localizationsHandler);
        }

        private void UpdateText()
        {
            if (string.IsNullOrEmpty(localizationKey))
            {
                Debug.LogWarning("LocalizeText component has no key! Fix it or remove it!", this);
                return;
            }

            if(_text != null)
            {
                // The current text serves as the English fallback for a missing key.
                _text.text = LocalizationManager.GetString(localizationKey, _text.text, localizationContext);
            }
        }
    }
}
