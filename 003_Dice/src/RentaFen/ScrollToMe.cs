using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace RentaFen
{
	/// <summary>
	/// On enable, scrolls the parent ScrollRect so this element comes into view, then raises the
	/// optional trigger and event.
	/// </summary>
	public class ScrollToMe : MonoBehaviour
	{
		[SerializeField]
		protected float _secondsToArrive = 1f;

		[SerializeField]
		protected bool _scrollFromBottom = false;

		[SerializeField]
		private bool _disableAfterArrive = false;

		[SerializeField]
		private string _raiseEndAnimatorTrigger;

		[SerializeField]
		private string _domainTriggerRaise;

		[SerializeField]
		protected bool _snapToView = false;

		[SerializeField]
		protected bool _setAnchorTop = false;

		[SerializeField]
		protected bool _setScrollMovementType = true;

		bool _isAborted = false;
		bool _hasChangedMovementType = false;
		ScrollRect.MovementType _origMovementType;
		private ScrollRect _scrollRect;

		protected virtual void OnEnable()
		{
			StartCoroutine(Scroll());
		}

		protected virtual void OnDisable()
		{
			if (_hasChangedMovementType)
			{
				Abort();
			}
		}

		/// <summary>
		/// Stops a scroll in progress and restores the movement type it changed.
		/// </summary>
		internal void Abort()
		{
			_isAborted = true;
			if(_setScrollMovementType && null != _scrollRect)
			{
				_scrollRect.movementType = _origMovementType;
			}
			_hasChangedMovementType = false;
		}

		protected IEnumerator Scroll(bool forceTop = false)
		{
			//give the scroll rect's content a few frames to lay itself out
			for (int i = 0; i < 2; ++i)
			{
				yield return null;
			}

			//wait until we find our parent scroll rect by traversing up
			while (null == _scrollRect)
			{
				_scrollRect = GetComponentInParent<ScrollRect>();
				yield return null;
			}

			//abort other ScrollToMe's
			var otherScrollToMes = _scrollRect.GetComponentsInChildren<ScrollToMe>();
			foreach (ScrollToMe otherScrollToMe in otherScrollToMes)
			{
				if (otherScrollToMe != this)
				{
					otherScrollToMe.Abort();
				}
			}
			// Cleared once this scroll takes over, so an earlier Abort, also one from a scroll
			// started in the same frames that this one now aborts, does not cancel it.
			_isAborted = false;

			//unrestrict the parent scroll rect's movement until we're done
			_origMovementType = _scrollRect.movementType;
			// Unrestricted movement lets the content go past its elastic or clamped bounds during
			// the scroll.
			if(_setScrollMovementType)
			{
				_scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
				_hasChangedMovementType = true;
			}

			//jump to bottom
			if (_scrollFromBottom)
			{
				_scrollRect.verticalNormalizedPosition = 0f;
			}

			RectTransform scrollContentRectTransform = _scrollRect.content.GetComponent<RectTransform>();

			//only scroll when the movement type is managed or the content is taller than the canvas
			if (_setScrollMovementType || (scrollContentRectTransform.sizeDelta.y > CommonServiceFactory.GetService<RootCanvasInfoService>().CoreCanvasSizeDelta.y))
			{
				//determine the bounds in the scroll rect's content coordinate space
				RectTransform viewportRectTransform = _scrollRect.GetComponent<RectTransform>();
				RectTransform myRectTransform = GetComponent<RectTransform>();
				Bounds localBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(viewportRectTransform, myRectTransform);

				//find the destination position
				float scrollContentPositionY = scrollContentRectTransform.anchoredPosition.y;
				float destPositionY;
				if (_setAnchorTop)
				{
					// Anchor-top brings the element's top edge to the viewport origin; otherwise
					// its center goes there.
					destPositionY = scrollContentPositionY - localBounds.max.y;
				}
				else
				{
					destPositionY = scrollContentPositionY - localBounds.center.y;
				}
				
				if (forceTop)
				{
					// Shifts the target by the part of the viewport above its pivot; pivot 0.5 and
					// height 800 add 400.
					destPositionY += (1f - viewportRectTransform.pivot.y) * viewportRectTransform.sizeDelta.y;
				}
				
				
				// Set only in snap mode when the content hits an end while still moving toward it.
				bool hasReachedLimit = false;

				//smoothly transform the position to the destination position
				float         speed     = 0.0f;
				float         startTime = Time.time;
				//reason for the multiplication by 4 is because SmoothDamp does not use
				//_secondsToArrive as duration, but uses it as an exponential decay modifier
				while (!_isAborted &&
				       Mathf.Abs(destPositionY - scrollContentPositionY) > (float)0.001 &&
				       (Time.time - startTime) < (_secondsToArrive * 4f) && !hasReachedLimit)
				{
					scrollContentPositionY = Mathf.SmoothDamp(scrollContentPositionY, destPositionY, ref speed, _secondsToArrive);
					scrollContentRectTransform.anchoredPosition = new Vector2(scrollContentRectTransform.anchoredPosition.x, scrollContentPositionY);

					if (_snapToView)
					{
						if (_scrollRect.verticalNormalizedPosition <= 0 || _scrollRect.verticalNormalizedPosition >= 1f)
						{
							if ((_scrollRect.verticalNormalizedPosition >= 1f && speed < 0f) ||
							    (_scrollRect.verticalNormalizedPosition <= 0f && speed > 0f) )
							{
								hasReachedLimit = true;
							}
						}
					}

					yield return null;
				}

				if (_isAborted)
				{
					yield break;
				}

				// At a limit the content stays where it stopped instead of jumping to the target.
				if (!hasReachedLimit)
				{
					//pixel-perfect final position
					scrollContentRectTransform.anchoredPosition = new Vector2(scrollContentRectTransform.anchoredPosition.x, destPositionY);
				}

				//reset the scroll speed
				_scrollRect.velocity = Vector2.zero;

				//restore the parent scroll rect's movement
				if(_setScrollMovementType)
					_scrollRect.movementType = _origMovementType;
				_hasChangedMovementType = false;
			}

			//send the animator trigger
			if (!string.IsNullOrEmpty(_raiseEndAnimatorTrigger))
			{
				// Every Animator under the ScrollRect gets the trigger, not just this element's.
				var animators = _scrollRect.gameObject.GetComponentsInChildren<Animator>();
				foreach (var anim in animators)
				{
					anim.SetTrigger(_raiseEndAnimatorTrigger);
				}
			}

			//send the message to DomainEvents
			if (!string.IsNullOrEmpty(_domainTriggerRaise))
			{
				var msg = new ScrollToMeFinishedEvent();
				msg.eventTriggerTag = _domainTriggerRaise;
				DomainEvents.Raise<ScrollToMeFinishedEvent>(msg);
			}

			//finally, disable this game object
			if (_disableAfterArrive)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
