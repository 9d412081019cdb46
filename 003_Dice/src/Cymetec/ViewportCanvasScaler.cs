namespace Cymetec
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// CanvasScaler that scales against the world camera's viewport rect instead of the full
    /// screen.
    /// </summary>
    public class ViewportCanvasScaler : CanvasScaler
    {
        private const float kLogBase = 2f;

        private Canvas _canvas;

        /// <summary>
        /// Handle scaling mode for ScreenSize.
        /// </summary>
        protected override void HandleScaleWithScreenSize()
        {
            // Covers only ScaleWithScreenSize mode, and the same match modes as the base class.
            var screenSize = new Vector2(Screen.width, Screen.height);

            // If we have a Viewport, use that to calculate the screen size instead of the real screen size
            if (_canvas == null)
            {
                _canvas = GetComponent<Canvas>();
            }

            // A camera rect of width 0.5 on a 1920 pixel screen gives 960 as the width to scale
            // against.
            if (_canvas.worldCamera != null)
            {
                screenSize.x = screenSize.x * _canvas.worldCamera.rect.size.x;
                screenSize.y = screenSize.y * _canvas.worldCamera.rect.size.y;
            }

            float scaleFactor = 0f;


            // ConstantPixelSize and ConstantPhysicalSize are not handled here, so scaleFactor
            // stays 0 for any other mode.
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.MatchWidthOrHeight:
                    {
                        // We take the log of the relative width and height before taking the average.
                        // Then we transform it back in the original space.
                        // the reason to transform in and out of logarithmic space is to have better behavior.
                        // If one axis has twice resolution and the other has half, it should even out if widthOrHeight value is at 0.5.
                        // In normal space the average would be (0.5 + 2) / 2 = 1.25
                        // In logarithmic space the average is (-1 + 1) / 2 = 0
                        float logWidth = Mathf.Log(screenSize.x / m_ReferenceResolution.x, kLogBase);
                        float logHeight = Mathf.Log(screenSize.y / m_ReferenceResolution.y, kLogBase);
                        float logWeightedAverage = Mathf.Lerp(logWidth, logHeight, m_MatchWidthOrHeight);
                        scaleFactor = Mathf.Pow(kLogBase, logWeightedAverage);
                        break;
                    }
                case ScreenMatchMode.Expand:
                    {
                        // Expand takes the smaller ratio so the whole reference layout fits:
                        // 960x1080 against 1920x1080 gives 0.5.
                        scaleFactor = Mathf.Min(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                        break;
                    }
                case ScreenMatchMode.Shrink:
                    {
                        // Shrink takes the larger ratio so the layout fills the area and may crop.
                        scaleFactor = Mathf.Max(screenSize.x / m_ReferenceResolution.x, screenSize.y / m_ReferenceResolution.y);
                        break;
                    }
            }

            SetScaleFactor(scaleFactor);
            SetReferencePixelsPerUnit(m_ReferencePixelsPerUnit);
        }
    }
}
