/*
 * Sets the pressed sprite of this object's Button from a bound Sprite or Texture2D. Null is
 * replaced by a placeholder sprite built from a blank 8x8 texture. When slicedBorders is non-zero,
 * an incoming Sprite is rebuilt from its texture with those borders and the original Sprite object
 * is destroyed. Values of any other type are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using Dice.Client;

namespace RentaFen {
    [RequireComponent(typeof(Button))]
    public class ButtonImageBinding : PropertyBinding {
        Button _button;
        /// <summary>
        /// Built on the first null value and reused for later ones.
        /// </summary>
        Sprite _nullSprite;

        [Tooltip("What sprite on the button should be targeted?")]
        public ButtonImageTarget buttonImageTarget = ButtonImageTarget.Pressed;
        /// <summary>
        /// Border in pixels, given as left, bottom, right, top, as Sprite.Create expects. All zero
        /// means no slicing.
        /// </summary>
        public Vector4 slicedBorders;
        public enum ButtonImageTarget {
            Pressed
        }

        protected override void Start() {
            // Must be set before any ReceiveValue call, because every path there writes to
            // _button.
            _button = GetComponent<Button>();
            base.Start();
        }

        protected override void ReceiveValue(object val) {
            if (val == null) {
                if (_nullSprite == null) {
                    // The placeholder also goes through the slicing branch below. With non-zero
                    // borders it gets destroyed there, reads as null afterwards, and is rebuilt on
                    // the next null.
                    _nullSprite = TextureManager.BuildSprite(new Texture2D(8, 8, TextureFormat.ARGB32, false, true), Vector4.zero);
                }
                val = _nullSprite;
            }

            Sprite sprite = val as Sprite;
            if (sprite != null) {
                if (slicedBorders != Vector4.zero) {
                    // The rect spans the whole texture, not the incoming sprite's own rect.
                    Rect rect = new Rect(0.0f, 0.0f, sprite.texture.width, sprite.texture.height);
                    // Centre pivot, 100 pixels per unit, no extrusion and a full-rect mesh, so the
                    // borders can be used for slicing.
                    Sprite slicedBorderSprite = Sprite.Create(sprite.texture, rect, new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.FullRect, slicedBorders);
                    // Destroys only the old Sprite object; its texture stays in use by the new
                    // sprite.
                    GameObject.Destroy(sprite);
                    sprite = slicedBorderSprite;
                    switch (buttonImageTarget) {
                        case ButtonImageTarget.Pressed:
                            // Only the pressed sprite is replaced; the highlighted, selected and
                            // disabled sprites are kept.
                            SpriteState state = _button.spriteState;
                            state.pressedSprite = sprite;
                            _button.spriteState = state;
                            break;
                    }
                }
                else {
                    switch (buttonImageTarget) {
                        case ButtonImageTarget.Pressed:
                            SpriteState state = _button.spriteState;
                            state.pressedSprite = sprite;
                            _button.spriteState = state;
                            break;
                    }
                }
            }
            else {
                Texture2D tex = val as Texture2D;
                if (tex != null) {
                    // slicedBorders is passed straight through here, and zero means no border.
                    sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.FullRect, slicedBorders);
                    switch (buttonImageTarget) {
                        case ButtonImageTarget.Pressed:
                            SpriteState state = _button.spriteState;
                            state.pressedSprite = sprite;
                            _button.spriteState = state;
                            break;
                    }
                }
            }
        }
    }
}
