using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
using RentaFen;

namespace RentaFen
{
	/// <summary>
	/// A tap binding does the same thing as a CommandBinding, but specifically reacts to taps
	/// </summary>
	public class TapBinding : CommandBinding, IPointerClickHandler
	{
		[Tooltip("The minimum number of seconds that must pass before subsequent taps will trigger the binding again")]
		public float minSecondsBetweenTaps;
		
		[Tooltip("If the pointer moves signficantly after going down, should we ignore the click?")]
		public bool ignoreIfPointerMoved;

		// The time at which we last received a tap event
		static float lastTapTime;

		// Records where the pointer was on screen when the user pressed down
		Vector2 pointerDownPos;

		/// <summary>
		/// Hook for subclasses.
		/// </summary>
		protected virtual void OnInvoke()
		{
		}


		public void OnPointerClick(PointerEventData eventData)
		{
			// Ignore taps that came too close to the last tap
			if ((Time.unscaledTime-lastTapTime)>=minSecondsBetweenTaps)
			{
				// The time is recorded before the interactable and movement checks, so rejected
				// taps still restart the throttle window.
				lastTapTime = Time.unscaledTime;

				// Ignore taps on unselectable elements
				Selectable selectable = GetComponent<Selectable>();
				if (selectable==null || selectable.IsInteractable())
				{

					if (ignoreIfPointerMoved)
					{
						// Movement threshold is 3% of screen width, e.g. 32.4 pixels on a
						// 1080-wide screen; squared values are compared to avoid a square root.
						float threshold = Screen.width * 0.03f;
						if ((eventData.pressPosition - eventData.position).sqrMagnitude > (threshold*threshold))
						{
							// Ignore this input because the pointer moved too much
							return;
						}
					}

					Bugsnag.LeaveBreadcrumb("Tapped on " + this.gameObject.name + " to call " + viewModel + "." + methodName);
					Invoke(null);
				}
			}
		}
	}
}
