/*
 * Animates a RectTransform's height between a contracted and an expanded value as a bound boolean
 * flips. Start snaps the height to the current state, each new value restarts a coroutine that
 * lerps over sequeTime seconds, and OnDisable snaps the height to the final value.
 */
using System.Collections;
using UnityEngine;

namespace RentaFen
{
	[RequireComponent(typeof(RectTransform))]
	public class LerpRectTransformHeightExpansionBinding : PropertyBinding
	{
		public float contractedHeight;
		public float expandedHeight;
		public float sequeTime;

		private RectTransform _rectTransform = null;
		private bool _isExpanded = false;
		private bool _isTransitioning = false;

		protected override void Start()
		{
			_rectTransform = GetComponent<RectTransform>();

			if (_isExpanded) {
				_rectTransform.sizeDelta = new Vector2 (_rectTransform.sizeDelta.x, expandedHeight);
			} else {
				_rectTransform.sizeDelta = new Vector2 (_rectTransform.sizeDelta.x, contractedHeight);
			}

			base.Start();
		}

		protected override void ReceiveValue(object val)
		{
			// Convert.ToBoolean accepts bools and numbers, where non-zero is true, and the strings
			// "True" and "False"; null gives false.
			bool isExpanded = System.Convert.ToBoolean(val);

			_isExpanded = isExpanded;

			if (_isTransitioning) {
				StopAllCoroutines();
				_isTransitioning = false;

			}
			// Check if the new state requires transitioning	
			if(_isTransitioning == false && gameObject.activeInHierarchy) {
				StartCoroutine(LerpHeight());
			}
 		}

		protected IEnumerator LerpHeight()
		{
			_isTransitioning = true;

			float timer = 0;
			// timer is the lerp fraction. With sequeTime 0.5 at 60 frames per second it grows by
			// about 0.033 each frame, so the move takes about 30 frames. Each run starts from the
			// opposite end height, not from the current height.
			while (timer < 1) {
				timer += Time.deltaTime / sequeTime;

				if (_isExpanded) {
					_rectTransform.sizeDelta = new Vector2 (_rectTransform.sizeDelta.x, Mathf.Lerp (contractedHeight, expandedHeight, timer));
				} else {
					_rectTransform.sizeDelta = new Vector2 (_rectTransform.sizeDelta.x, Mathf.Lerp (expandedHeight, contractedHeight, timer));
				}

				yield return null;
			}

			_isTransitioning = false;
		}

		protected void OnDisable()	
		{
			if (_rectTransform != null) {
				if (_isExpanded) {
					_rectTransform.sizeDelta = new Vector2 (_rectTransform.sizeDelta.x, expandedHeight);
				} else {
					_rectTransform.sizeDelta = new Vector2 (_rectTransform.sizeDelta.x, contractedHeight);
				}
			}
		}
	}
}
