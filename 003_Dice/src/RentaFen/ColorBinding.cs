/*
 * Copies a bound Color into the color of a Graphic on this object. Non-Color values are ignored,
 * and so is every value when no Graphic exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen
{
    public class ColorBinding : PropertyBinding
    {
        private Graphic graphic;

        protected override void Start()
        {
            // Looked up before base.Start, so it is in place before any value arrives.
            graphic = GetComponent<Graphic>();
            if (graphic == null)
            {
                Debug.LogWarning("Binding has no Graphic component to operate on - will be ignored", this);
            }

            base.Start();
        }

        protected override void ReceiveValue(object val)
        {
            if (val is Color && graphic != null)
            {
                graphic.color = (Color)val;
            }
        }
    }
}
