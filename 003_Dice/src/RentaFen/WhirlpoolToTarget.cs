/*
 * Setting Target starts a spiral effect. A copy of this Image is placed on the parent canvas and
 * circles in toward the target while it shrinks, spins and fades, and the original Image stays
 * hidden until the copy is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace RentaFen
{
	public class WhirlpoolToTarget : MonoBehaviour
	{
		[SerializeField]
		private float durationSeconds = 2f;

		[SerializeField]
		private float spinDegreesTotal = 180f;

		private RectTransform _target;

		public RectTransform Target
		{
			get { return _target; }
			set
			{
				_target = value;
				if (_target != null)
				{
					// Every non-null assignment starts a separate run, each with its own clone.
					MojoApplication.Instance.StartCoroutine(Run());
				}
			}
		}

		private IEnumerator Run()
		{
			//clone the object we're attached to
			var clone = new GameObject(gameObject.name+ "Whirlpool", typeof(RectTransform), typeof(CanvasGroup), typeof(Image));
			var cloneRectTransform = clone.GetComponent<RectTransform>();
			clone.transform.SetParent(GetComponentInParent<Canvas>().transform, true);
			cloneRectTransform.sizeDelta = GetComponent<RectTransform>().sizeDelta;

			// If sizeDelta width is zero, as with stretched anchors, the clone falls back to a
			// square the size of the rect's actual width.
			if (cloneRectTransform.sizeDelta.x < Mathf.Epsilon)
			{
				float size = GetComponent<RectTransform>().rect.width;
				cloneRectTransform.sizeDelta = new Vector2(size, size);
			}

			clone.transform.position = transform.position;
			var cloneImage = clone.GetComponent<Image>();
			var myImage = GetComponent<Image>();
			cloneImage.overrideSprite = myImage.overrideSprite;
			cloneImage.sprite = myImage.sprite;
			cloneImage.color = myImage.color;
			var canvasGroup = clone.GetComponent<CanvasGroup>();
			canvasGroup.alpha = 1f;
			clone.transform.localScale = transform.localScale;

			// Dropping z keeps the spiral in the canvas plane.
			var offset = Target.position - transform.position;
			offset.z = 0;
			var distance = offset.magnitude;
			var deltaDistancePerSecond = distance / durationSeconds;
			var alpha = 1f;
			var alphaPerSecond = 1f / durationSeconds;
			var localScale = transform.localScale;
			// All rates reach zero after durationSeconds. With 2 s and a scale of 1, scale and
			// alpha each drop by 0.5 per second.
			var scalePerSecond = transform.localScale.x / durationSeconds;
			var degreesPerSecond = spinDegreesTotal / durationSeconds;
			offset.Normalize();
			// The starting angle points from this object toward the target, so on the first frame
			// the clone sits on the original (target minus offset).
			var angle = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg;
			float remaining = durationSeconds;
			myImage.enabled = false;

			while (remaining > 0f)
			{
				//reset alpha
				canvasGroup.alpha = alpha;
				// The clone is placed from the target's current position every frame, so the
				// spiral follows a moving target. Angle, distance, alpha and scale then advance
				// for the next frame.
				Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
				var currentOffset = q * Vector3.right * distance;
				clone.transform.position = Target.position - currentOffset;
				angle += degreesPerSecond * Time.deltaTime;
				distance -= deltaDistancePerSecond * Time.deltaTime;
				alpha -= alphaPerSecond * Time.deltaTime;
				var scaleDownAmount = scalePerSecond * Time.deltaTime;
				// Only x and y shrink; z scale is kept.
				localScale -= new Vector3(scaleDownAmount, scaleDownAmount, 0);
				clone.transform.localScale = localScale;
				remaining -= Time.deltaTime;

				yield return null;
			}

			myImage.enabled = true;
			Destroy(clone);
		}
	}
}
