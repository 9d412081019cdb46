/*
 * Sets only the alpha of an Image's color from a bound float, keeping its red, green and blue.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen
{
    public class ImageAlphaBinding : PropertyBinding
    {
        private Image imageComponent;

        protected override void Start()
        {
            imageComponent = GetComponent<Image>();
            if (imageComponent == null)
            {
                Debug.LogWarning("Binding has no text mesh pro component to operate on - will be ignored", this);
            }

            base.Start();
        }

        protected override void ReceiveValue(object val)
        {
            // Only a boxed float is used, so a bound double or int is ignored.
            if (val is float && imageComponent != null)
            {
                imageComponent.color = new Color(imageComponent.color.r, imageComponent.color.g, imageComponent.color.b, (float)val);
            }
        }
    }
}
