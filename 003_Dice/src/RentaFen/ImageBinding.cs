/*
 * Shows a bound Sprite or Texture2D on the sibling Image, building a new sprite with the
 * inspector's nine-slice borders when any border is set. A null value is replaced by a placeholder
 * sprite that is made once per component and then reused. After each update the Image can be
 * resized to its sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen {
	[RequireComponent(typeof(UnityEngine.UI.Image))]
	public class ImageBinding : PropertyBinding {
		[Tooltip("When the image is updated, set it to native size.")]
		public bool setToNativeSize = false;

        /// <summary>
        /// Left, bottom, right and top borders in pixels, passed to Sprite.Create; any non-zero
        /// component also switches the Image to Sliced mode.
        /// </summary>
        public Vector4 slicedBorders;

		protected Image image;
		private Sprite nullSprite;

		protected override void Start() {
			image = GetComponent<Image>();
			base.Start();
		}

		protected override void ReceiveValue (object val) {
            if (val == null)
            {
                if (nullSprite == null)
                {
                    Texture2D blank = new Texture2D(8, 8, TextureFormat.ARGB32, false, true);
                    nullSprite = Dice.Client.TextureManager.BuildSprite(blank, Vector4.zero);
                }
                val = nullSprite;
            }
            Sprite sprite = val as Sprite;
			if (sprite != null) {
                if (slicedBorders != Vector4.zero)
                {
                    // The rebuilt sprite covers the whole of the sprite's texture, so a sprite cut
                    // from part of a larger texture gains the full texture area.
                    Rect r = new Rect(0, 0, sprite.texture.width, sprite.texture.height);
                    Sprite newSprite = Sprite.Create(sprite.texture, r, new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.FullRect, slicedBorders);
                    Destroy(sprite);
                    sprite = newSprite;
                    image.sprite = sprite;
                }
                else
                {
                    image.sprite = sprite;
                }
			} else {
				Texture2D texture = val as Texture2D;
				if (texture != null) {
					sprite = Sprite.Create (texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.FullRect, slicedBorders);
					image.sprite = sprite;
				}
			}
            if (slicedBorders != Vector4.zero)
            {
                image.type = Image.Type.Sliced;
            }
			if (setToNativeSize) {
				image.SetNativeSize ();
			}
		}
	}
}
