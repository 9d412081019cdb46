/*
 * Keeps a TextMeshPro UGUI label in step with the current language by looking up a serialized key
 * through LocalizationManager. The text is set once in Start and again on every
 * LocalizationsUpdatedEvent, which is raised when the language override changes or remote string
 * overrides load. The text already on the label is the English fallback, so a label missing from
 * the strings file keeps its authored wording.
 */
using UnityEngine;
using TMPro;
using TorneVik.Client.Services;

namespace Dice.Client.Modules.Localization
{
    public class LocalizeTextMeshPro : MonoBehaviour
    {
        [SerializeField]
        private string localizationKey;

        /// <summary>
        /// Optional. Gets passed to LocalizeDirect service when doesn't exist the Key/Value, to add context to the strings.
        /// </summary>
        [SerializeField]
        private string localizationContext;

        private TextMeshProUGUI _text;

        private IDomainEventHandler<LocalizationsUpdatedEvent> _localizationsHandler;

        public string LocalizationKey
        {
            get{
                return localizationKey;
            }
            set
            {
                localizationKey = value;
            }
        }

        /// <summary>
        /// Sets/Returns the localization context for this LocalizeText component
        /// </summary>
        public string LocalizationContext
        {
            get
            {
                return localizationContext;
            }
            set
            {
                localizationContext = value;
            }
        }

        void Start()
        {
            _text = GetComponent<TextMeshProUGUI>();
            // Runs after _text is assigned, because UpdateText skips the lookup when _text is
            // null.
            UpdateText();

            // Changing LocalizationKey or LocalizationContext later does not refresh the label by
            // itself; it only changes on the next LocalizationsUpdatedEvent.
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
                Debug.LogWarning("LocalizeTextMeshPro component has no key! Fix it or remove it!", this);
                return;
            }

            if (_text != null)
            {
                string locValue = null;

                // GetString tries the theme-suffixed key first, then the plain key; on a miss it
                // stores _text.text under the key and returns it.
                locValue = LocalizationManager.GetString(localizationKey, _text.text, localizationContext);

                // A key mapped to an empty or null value leaves the label's current text
                // unchanged.
                if (!string.IsNullOrEmpty(locValue))
                {
                    _text.text = locValue;
                }
            }
        }
    }
}
