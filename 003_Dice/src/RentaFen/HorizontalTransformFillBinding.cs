/*
 * Shows a bound fraction as a horizontal fill by moving one RectTransform anchor. Left-to-right
 * fill sets anchorMax.x to the value; otherwise anchorMin.x is set to one minus the value.
 */
using UnityEngine;
using System;

namespace RentaFen
{
    [RequireComponent(typeof(RectTransform))]
    /// <summary>
    /// A generic horizontal transform fill binding.
    /// </summary>
    public class HorizontalTransformFillBinding : PropertyBinding
    {
        [SerializeField]
        private float minValue;

        private RectTransform rectTransform;

        [SerializeField]
        private bool fillLeftToRight = true;

        protected override void Start()
        {
            // Fetched before base.Start so it is ready for any value that arrives during that
            // call.
            rectTransform = GetComponent<RectTransform>();

            base.Start();
        }

        protected override void ReceiveValue(object val)
        {
            float fillPercent = val != null ? Convert.ToSingle(val) : 0.0f;
            
            // Values below minValue are raised to it, so minValue 0.05 turns 0 into 0.05; values
            // above it pass through unchanged.
            if (fillPercent < this.minValue)
            {
                fillPercent = this.minValue;
            }

            if (this.fillLeftToRight)
            {
                this.rectTransform.anchorMax = new Vector2(fillPercent, this.rectTransform.anchorMax.y);
            }
            else
            {
                // A value of 0.3 puts anchorMin.x at 0.7, so with anchorMax.x at 1 the fill covers
                // the right 30 percent.
                this.rectTransform.anchorMin = new Vector2(1.0f - fillPercent, this.rectTransform.anchorMin.y);
            }
        }
    }
}
