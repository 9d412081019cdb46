/*
 * Sets this RectTransform's height to the bound value times scaleFactor plus fixedPadding, and
 * keeps its width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen
{
    [RequireComponent(typeof(RectTransform))]
    public class HeightBinding : PropertyBinding
    {
        private RectTransform xform;

        public float scaleFactor = 1f;
        public float fixedPadding;

        protected override void Start()
        {
            xform = GetComponent<RectTransform>();
            base.Start();
        }

        protected override void ReceiveValue(object val)
        {
            // Accepts numbers and numeric strings; null converts to 0, which leaves the height at
            // fixedPadding. Example: 40 with scale 1.5 and padding 10 gives 70.
            var h = System.Convert.ToSingle(val);
            xform.sizeDelta = new Vector2(xform.sizeDelta.x, h * scaleFactor + fixedPadding);
        }
    }
}
