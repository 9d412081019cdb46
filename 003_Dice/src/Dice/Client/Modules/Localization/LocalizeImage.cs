using UnityEngine;
using UnityEngine.UI;

using TorneVik.Common;
using TorneVik.Client.Services;

namespace Dice.Client.Modules.Localization
{
    /// <summary>
    /// UpdateImage reads the Image component on every call, so it must be present.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class LocalizeImage : MonoBehaviour
    {
        // the format of the image name. All the related images must contain 
        // the language code and be placed in a Resource folder.
        // Add {0} for the language code placeholder.
        [SerializeField]
        [Tooltip("Format of the image name. All the related images must contain the language code and be placed in a Resource folder. Add {0} for the language code placeholder.")]
        private string imageNameFormat;

        // This image will be asigned if the file designated by imageNameFormat + CurrentLanguageCode is not found
        [SerializeField]
        private Sprite DefaultImage;

        private IDomainEventHandler<LocalizationsUpdatedEvent> _localizationsHandler;

        // returns the image name format
        public string ImageNameFormat
        {
            get
            {
                return imageNameFormat;
            }
        }

        // Use this for initialization
        void Start()
        {
            // Applies the image once at start, then again on every LocalizationsUpdatedEvent.
            UpdateImage();
            // The handler is unregistered when this component is destroyed.
            _localizationsHandler = DomainEvents.RegisterDomainEventHandler<LocalizationsUpdatedEvent>((evt) => { UpdateImage(); });
        }

        void OnDestroy()
        {
            DomainEvents.UnregisterDomainEventHandler(_localizationsHandler);
        }

        /// <summary>
        /// For example, a format of "Banner_{0}" with language "de" loads Resources "Banner_de".
        /// </summary>
        private void UpdateImage()
        {
            // format the image name for the current language
            string imageName = string.Format(imageNameFormat, LocalizationManager.CurrentLanguageCode);

            // grab the themed image
            Sprite locImage = Resources.Load<Sprite>(imageName);

            // A missing image falls back to DefaultImage, which may itself be null.
            if (locImage != null)
            {
                gameObject.GetComponent<Image>().sprite = locImage;
            }
            else
            {
                Debug.LogWarning("Image named " + imageName + " not found");
                // Keeps a stale sprite from showing after a language switch.
                gameObject.GetComponent<Image>().sprite = DefaultImage;
            }
        }
    }
}
