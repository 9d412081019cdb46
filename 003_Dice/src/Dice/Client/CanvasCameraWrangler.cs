/*
 * Points this canvas at the shared root canvas camera once in Start, so RootCanvasInfoService must
 * be registered by then.
 */
using UnityEngine;
using TorneVik.Common;

namespace Dice.Client
{
    [RequireComponent(typeof(Canvas))]
	public class CanvasCameraWrangler : MonoBehaviour
    {
        #region MonoBehaviour

        private void Start()
        {
            Canvas canvas = GetComponent<Canvas>();
            canvas.worldCamera = CommonServiceFactory.GetService<RootCanvasInfoService>().RootCanvasCamera;
        }

        #endregion MonoBehaviour
    }
}
