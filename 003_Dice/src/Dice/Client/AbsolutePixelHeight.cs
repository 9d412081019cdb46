/*
 * Sets this RectTransform's height to a fixed number of screen pixels per child, converted to
 * world units by RootCanvasInfoService. It recomputes the height whenever a
 * RootCanvasLayoutChangedEvent is raised.
 */
using System.Collections;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;

namespace Dice.Client
{
	public class AbsolutePixelHeight : MonoBehaviour
	{
		[SerializeField] private int _numPixels = 1;

		private RootCanvasInfoService _rootCanvasInfo;
		private RectTransform _rectTransform;
		private float? _origY;
		private IDomainEventHandler<RootCanvasLayoutChangedEvent> _layoutChangedHandler;
		private bool _isDestroyed;

		private IEnumerator Start ()
		{
			// Delay for child objects to run their Start so that they have correct sizes, if they are using ScreenPercentContentSizeFitter
			yield return null;

			_rootCanvasInfo = CommonServiceFactory.GetService<RootCanvasInfoService>();
			_rectTransform = GetComponent<RectTransform>();
			Layout();
			_layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<RootCanvasLayoutChangedEvent>(_ => Layout());
		}

		private void OnDestroy ()
		{
			// The flag makes Layout return early for any layout event that still arrives after
			// destruction.
			_isDestroyed = true;
			DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
		}

		private void Layout ()
		{
			if (_isDestroyed)
				return;

			Vector2 size = _rectTransform.sizeDelta;

            // With no children the count is taken as one, so the height is never zero because of
            // an empty object.
            float numChildObjects = transform.childCount > 0 ? transform.childCount : 1f;

            // Example: WorldYPerPixel 0.01, three children and _numPixels 2 give 0.01 * 3 * 2 =
            // 0.06.
            size.y = _rootCanvasInfo.WorldYPerPixel * numChildObjects * _numPixels;
			_rectTransform.sizeDelta = size;
		}
	}
}
