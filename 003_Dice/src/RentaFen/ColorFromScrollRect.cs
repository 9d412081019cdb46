/*
 * Tints the attached Graphic with a color lerped between two bound colors, using the ScrollRect's
 * normalized position on one chosen axis. The binding delivers the color pair through
 * ReceiveValue, and scrolling calls SetColorLerp through onValueChanged. The last scroll position
 * is cached so a new pair applies at once; before any scroll it is (0,0), which gives _colorA.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen
{
    public class ColorFromScrollRect : PropertyBinding
    {
        [SerializeField]
        private ScrollRect _scrollRect;

        private Vector2 _normalizedValue;
        public enum TrackedOrientation
        {
            Horizontal,
            Vertical
        }

        [SerializeField]
        private TrackedOrientation _trackedOrientation;

        private Graphic _graphic;
        private Color _colorA = Color.white;
        private Color _colorB = Color.white;

        protected void Awake()
        {
            _scrollRect.onValueChanged.AddListener(SetColorLerp);

            _graphic = GetComponent<Graphic>();
        }
        #region PropertyBinding

        protected override void ReceiveValue(object val)
        {
            Color[] colorPair = val as Color[];
            if (colorPair == null)
            {
                // Any value that is not a Color array resets both ends to white, so the tint
                // becomes plain white.
                _colorA = _colorB = Color.white;
            }
            else
            {
                // A pair is expected: a delivered array needs at least two elements.
                _colorA = colorPair[0];
                _colorB = colorPair[1];
            }

            SetColorLerp(_normalizedValue);
        }

        #endregion PropertyBinding

        private void SetColorLerp(Vector2 lerpVal)
        {
            _normalizedValue = lerpVal;
            // Color.Lerp clamps t to 0..1. A vertical position of 0.25 gives a color a quarter of
            // the way from A to B.
            var lerpElement = _trackedOrientation == TrackedOrientation.Horizontal ? _normalizedValue.x : _normalizedValue.y;
            _graphic.color = Color.Lerp(_colorA, _colorB, lerpElement);
        }
    }
}
