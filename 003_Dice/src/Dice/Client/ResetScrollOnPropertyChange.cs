/*
 * Scrolls its ScrollRect back to the top whenever the bound property delivers a value, before
 * passing the value on to the base PropertyBinding.
 */
using RentaFen;
using UnityEngine;
using UnityEngine.UI;

namespace Dice.Client
{
    /// <summary>
    /// unity scroll rects are wank
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class ResetScrollOnPropertyChange : PropertyBinding
    {
        private ScrollRect _scrollRect;

        protected override void ReceiveValue(object val)
        {
            ResetScroll();

            base.ReceiveValue(val);
        }

        private void ResetScroll()
        {
            if (_scrollRect == null)
            {
                _scrollRect = GetComponent<ScrollRect>();
            }

            // Positions from 0.99 to 1.01 count as already at the top and are left alone.
            if (_scrollRect.verticalNormalizedPosition < .99f || _scrollRect.verticalNormalizedPosition > 1.01f)
            {
                _scrollRect.verticalNormalizedPosition = 1.0f;
            }
        }
    }
}
