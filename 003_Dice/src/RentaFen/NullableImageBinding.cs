/*
 * Works like ImageBinding, except that a null value clears the Image's sprite instead of showing
 * the placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	public class NullableImageBinding : ImageBinding {
		protected override void ReceiveValue (object val) {
			if (val == null) {
				image.sprite = null;
			} else {
				base.ReceiveValue (val);
			}
		}
	}
}
