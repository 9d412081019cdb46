/*
 * Keeps the ad banner matched to this UI container. When enabled, it waits two frames, passes the
 * container's screen rectangle to AdsManager and shows the banner. It repeats the layout whenever
 * a ScreenLayoutChangedEvent arrives while it is active in the hierarchy. Disabling hides the
 * banner if this container showed it, and destruction unregisters the layout handler.
 */
using System.Collections;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client.Modules.Ads
{
    public class BannerAdContainer : MonoBehaviour
    {
        /// <summary>
        /// True from ShowBanner in Layout until HideBanner in OnDisable, so each enable shows the
        /// banner once while later layouts only reposition it.
        /// </summary>
        bool _wasShowingBanners = false;
        IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;
        private void Start()
        {
            _layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>((evt) =>
            {
                if (gameObject.activeInHierarchy)
                {
                    Debug.Log("Run Layout from screen changed!", this);
                    StartCoroutine(Layout());
                }
            });
        }

        private void OnDestroy()
        {
            // Pairs with the registration kept in Start, so the handler stops running for this
            // destroyed component.
            DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
        }

        void OnEnable()
        {
            StartCoroutine(Layout());
        }

        void OnDisable()
        {
            if (_wasShowingBanners)
            {
                CommonServiceFactory.GetService<AdsManager>().HideBanner();
                _wasShowingBanners = false;
            }
        }


        IEnumerator Layout()
        {
            yield return null; //Need to WAIT for finished ui layout
            yield return null;
            AdsManager adsManager = CommonServiceFactory.GetService<AdsManager>();
            adsManager.SetBannerScreenRect(ComputeScreenRect());
            // Only the first layout after enabling shows the banner; the rectangle above is
            // updated on every layout.
            if (!_wasShowingBanners)
            {
                adsManager.ShowBanner();
                _wasShowingBanners = true;
            }
        }

        private Rect ComputeScreenRect()
        {
            // Measures the RectTransform of a BannerAdContainer found in the scene and converts it
            // with the root canvas from RootCanvasInfoService.
            RectTransform rectTransform = FindObjectOfType<BannerAdContainer>().GetComponent<RectTransform>();
            RootCanvasInfoService canvasInfoService = CommonServiceFactory.GetService<RootCanvasInfoService>();
            return (rectTransform.GetScreenRect(canvasInfoService.RootCanvas));
        }
    }
}
