/*
 * A ScrollToMe that does not scroll on enable. Callers set the duration and anchor, then call
 * BeginScroll. Awake forces snap-to-view, so the scroll can stop early at either end of the scroll
 * rect.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen
{
	public class ScrollToMeOnCall : ScrollToMe
	{
		private void Awake()
		{
			_snapToView = true;
		}

		protected override void OnEnable()
		{
		}

		public void SetScrollDuration(float duration)
		{
			_secondsToArrive = duration;
		}

		public void SetAnchorTop(bool setTop)
		{
			_setAnchorTop = setTop;
		}

		public void SetScrollRectAnchorTop(float topAnchorPos)
		{
			var scrollRect = GetComponentInParent<ScrollRect>();
			if (null != scrollRect)
			{
				var rt = scrollRect.GetComponent<RectTransform>();
				rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, topAnchorPos);
			}
		}

		public void BeginScroll(bool forceTop = false)
		{
			// Coroutines cannot start on an inactive object, so calls made while inactive are
			// ignored.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(Scroll(forceTop));
			}
		}
	}
}
