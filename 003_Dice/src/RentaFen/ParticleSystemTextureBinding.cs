/*
 * Shows a bound Sprite's texture, or a bound Texture2D, as the renderer's main texture; null or
 * any other value hides the renderer.
 */
using UnityEngine;

namespace RentaFen
{
	[RequireComponent(typeof(Renderer))]
	public class ParticleSystemTextureBinding : PropertyBinding
	{
		public Renderer _renderer;

		private Texture2D texture;

		protected override void Start()
		{
			_renderer = GetComponent<Renderer>();
			base.Start();
		}

		protected override void ReceiveValue(object val)
		{
			// Handle null sprites before we bother trying to update anything
			Sprite sprite = val as Sprite;
			if (sprite == null) {
				texture = val as Texture2D;
			} else {
				texture = sprite.texture;
			}
			if (texture != null) { 
				_renderer.enabled = true;
				// Renderer.material gives this renderer its own material instance, so other
				// renderers that share the material are unchanged.
				_renderer.material.mainTexture = texture;
			} else {
				_renderer.enabled = false;
			}
		}
	}
}
