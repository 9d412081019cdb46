/*
 * Shows a bound Texture on the sibling RawImage; null or any value that is not a Texture clears
 * the image's texture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen
{
	[RequireComponent(typeof(UnityEngine.UI.RawImage))]
	public class RawImageBinding : PropertyBinding
	{
		private RawImage image;

		protected override void Start()
		{
			image = GetComponent<RawImage>();
			base.Start();
		}

		protected override void ReceiveValue(object val)
		{
			// Handle a null texture
			Texture texture = val as Texture;
			image.texture = texture;
		}
	}
}
