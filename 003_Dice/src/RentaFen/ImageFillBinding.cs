/*
 * Drives the sibling Image's fill amount from a bound number, treating null as 0 and converting
 * any other value with Convert.ToSingle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	public class ImageFillBinding : PropertyBinding {

		private Image image;

		protected override void Start() {
			image = GetComponent<Image>();
			base.Start();
		}

		protected override void ReceiveValue (object val) {
			float value = val != null ? System.Convert.ToSingle (val) : 0f;
			image.fillAmount = value;
		}
	}
}
