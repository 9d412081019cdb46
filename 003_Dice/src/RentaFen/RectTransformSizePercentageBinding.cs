/*
 * Sizes a RectTransform along one axis by interpolating between a minimum and a maximum with the
 * bound fraction.
 */
using UnityEngine;

namespace RentaFen
{
	[RequireComponent(typeof(RectTransform))]
	public class RectTransformSizePercentageBinding : PropertyBinding
	{
		[SerializeField]
		private float minSize;

		[SerializeField]
		private float maxSize;

		[SerializeField]
		private RectTransform.Axis axis;

		private RectTransform rectTransform;

		protected override void Start()
		{
			this.rectTransform = GetComponent<RectTransform>();
			base.Start();
		}

		protected override void ReceiveValue(object val)
		{
			float value = val != null ? System.Convert.ToSingle(val) : 0f;
			// With min 100 and max 300, a value of 0.25 gives 150. Values outside 0 to 1 are not
			// clamped, so 1.5 gives 400.
			this.rectTransform.SetSizeWithCurrentAnchors(axis, minSize + ((maxSize - minSize) * value));
		}
	}
}
