/*
 * Collects the child Images at Start and, when this object is disabled, destroys each one's sprite
 * and its texture, then destroys the GameObject itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dice.Client
{
    public class TexturesDestructor : MonoBehaviour
    {
        List<Image> _imagesToDestroy = new List<Image>();

        void Start()
        {
            var images = GetComponentsInChildren<Image>();
            foreach (var image in images)
            {
                _imagesToDestroy.Add(image);
            }
        }

        void OnDisable()
        {
            foreach (var image in _imagesToDestroy)
            {
                var sprite = image.sprite;
                if (sprite != null && sprite.texture != null)
                {
                    image.sprite = null;
                    // The texture is read before the sprite is destroyed, while it is still
                    // reachable through it.
                    var texture = sprite.texture;
                    Destroy(sprite);
                    Destroy(texture);
                }
            }

            Destroy(gameObject);
        }
    }
}
