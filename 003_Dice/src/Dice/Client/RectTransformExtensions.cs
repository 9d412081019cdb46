using UnityEngine;

namespace Dice.Client
{
	public static class RectTransformExtensions
	{
		/// <summary>
		/// Returns a rectangle in screen pixels with y measured from the top, built from the
		/// top-left and bottom-right world corners.
		/// </summary>
		public static Rect GetScreenRect(this RectTransform rectTransform, Canvas canvas)
		{
			// For screen space canvases, overlay, this works okay. Maybe something has to change for the other modes.
			var worldCorners = new Vector3[4];
			var screenRect = new Vector3[2];
			rectTransform.GetWorldCorners(worldCorners);
			
			// Camera and world-space canvases need the canvas camera for projection; overlay
			// canvases project with a null camera.
			if (canvas.renderMode == RenderMode.ScreenSpaceCamera || canvas.renderMode == RenderMode.WorldSpace)
			{
				// if Overlay - comparing to camera null
				// if World/Camera, then the camera we're rendering to
				// PixelPerfect - camera == null
				screenRect[0] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, worldCorners[1]);
				screenRect[1] = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, worldCorners[3]);
			}
			else
			{
				// Overlay
				screenRect[0] = RectTransformUtility.WorldToScreenPoint(null, worldCorners[1]);
				screenRect[1] = RectTransformUtility.WorldToScreenPoint(null, worldCorners[3]);
			}
			
			// Flips y from Unity's bottom-origin screen space. With height 1920 and a top edge at
			// y 1800, the result is 120, so the size comes out positive.
			screenRect[0].y = Screen.height - screenRect[0].y;
			screenRect[1].y = Screen.height - screenRect[1].y;
			return new Rect(screenRect[0], screenRect[1] - screenRect[0]);
		}
	}
}
