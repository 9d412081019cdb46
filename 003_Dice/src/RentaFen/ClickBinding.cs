/*
 * Calls the bound ViewModel method on a pointer click when three checks pass: a cooldown between
 * clicks, interactability of any Selectable on this object, and an optional limit on pointer
 * movement. Each accepted click leaves a Bugsnag breadcrumb before Invoke.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RentaFen
{
    /// <summary>
    /// A binding that calls a method on the ViewModel when the GameObject is clicked
    /// </summary>
    public class ClickBinding : CommandBinding, IPointerClickHandler
    {
        [Tooltip("If the pointer moves signficantly after going down, should we ignore the click?")]
        public bool ignoreIfPointerMoved;

        [Tooltip("The minimum number of seconds that must pass before subsequent clicks will trigger the binding again")]
        public float minSecondsBetweenClicks;

        [Tooltip("Should the minSecondsBetweenClicks apply to the first click?")]
        public bool delayFirstClick;

        /// <summary>
        /// Sentinel meaning no click yet. Being negative, it lets the first click pass when
        /// minSecondsBetweenClicks is 0.
        /// </summary>
        private float lastClickTime = -0.001f;

        #region IPointerClickHandler

        public void OnPointerClick(PointerEventData eventData)
        {
            // With the first-click delay, the first click sets the timer to now. Its elapsed time
            // is then 0, so it is dropped unless the minimum is 0. Example: with a 1-second
            // minimum, the first click is ignored and the next click after 1 second works.
            if (delayFirstClick && lastClickTime == -0.001f)
            {
                lastClickTime = Time.time;
            }

            if (Time.time - lastClickTime >= minSecondsBetweenClicks)
            {
                // The cooldown restarts even if the interactable or movement check then rejects
                // the click.
                lastClickTime = Time.time;

                var selectable = GetComponent<Selectable>();

                if (selectable == null || selectable.IsInteractable())
                {
                    if (ignoreIfPointerMoved)
                    {
                        // 3% of screen width; on a 1080-pixel-wide screen that is 32.4 pixels.
                        // Squared lengths are compared, so no square root is needed.
                        float maxAllowdMovement = Screen.width * 0.03f;

                        if ((eventData.pressPosition - eventData.position).sqrMagnitude > (maxAllowdMovement * maxAllowdMovement)) {
                            return;
                        }
                    }

                    Bugsnag.LeaveBreadcrumb("Clicked on " + gameObject.name + " to call " + viewModel + "." + methodName);
                    Invoke();
                }
            }
        }

        #endregion
    }
}
