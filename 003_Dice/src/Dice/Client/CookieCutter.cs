/*
 * Cuts a texture to a circle by making the pixels outside it transparent. The masking and byte
 * encoding run as background work, and the result texture is built in the completion callback. Cut
 * is a coroutine that yields until that callback has run, so a caller can wait on it. Masks are
 * cached per size in a static dictionary shared by all calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
    public static class CookieCutter
    {
        #region Private Fields

        /// <summary>
        /// Keyed by "widthxheight", for example "128x128"; entries are never removed.
        /// </summary>
        private static Dictionary<string, bool[]> _masks = new Dictionary<string, bool[]>();

        #endregion Private Fields

        #region Public Methods

        public static IEnumerator Cut(Texture2D texture, Action<Texture2D, byte[]> onComplete)
        {
            Color[] pixels = texture.GetPixels();

            int width = texture.width;
            int height = texture.height;

            // Set only in the completion callback; the WaitWhile below polls it each frame.
            bool isFinished = false;

            byte[] rawPixelData = null;

            CommonServiceFactory.GetService<Cymetec.BackgroundWork>().ScheduleBackgroundWork(
                () =>
                {
                    bool[] mask = null;
                    string key = string.Empty + width + "x" + height;
                    if (!_masks.TryGetValue(key, out mask))
                    {
                        mask = BuildMask(width, height);
                        _masks[key] = mask;
                    }

                    ApplyMask(pixels, mask);
                    var rawTexture = new RawTexture(width, height, pixels);
                    rawPixelData = rawTexture.ToBytes();
                },
                () =>
                {
                    Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, false, true);
                    result.SetPixels(pixels);
                    // Passing true as the second argument makes the texture no longer readable
                    // after upload, so GetPixels cannot be used on it; the raw bytes are passed to
                    // onComplete alongside it.
                    result.Apply(false, true);
                    
                    onComplete(result, rawPixelData);

                    isFinished = true;
                });
         
            yield return new WaitWhile(() => !isFinished);
        }

        #endregion Public Methods

        #region Helpers

        private static bool[] BuildMask(int width, int height)
        {
            bool[] mask = new bool[width * height];

            // VERY basic circle computation! 
            float centerX = ( Mathf.Min(width, height) ) * 0.5f;
            // Center and radius both come from the shorter side, so on a non-square texture the
            // circle sits against the bottom-left corner. Example: 200x100 gives center (50, 50)
            // and radius 50.
            float centerY = ( Mathf.Min(width, height) ) * 0.5f;

            float radius = (centerX);
            float rSquared = radius * radius;
            for (int row = 0; row < height; ++row)
            {
                for (int col = 0; col < width; ++col)
                {
                    float dX = Mathf.Abs(centerX - col);
                    float dY = Mathf.Abs(centerY - row);
                    float dSquared = (dX*dX + dY*dY);

                    // The row-major index matches the order of GetPixels, bottom row first; points
                    // exactly on the circle count as outside. Example: in 100x100, pixel (0, 0) is
                    // about 70.7 from (50, 50) and is made transparent.
                    mask[row * width + col] = (dSquared < rSquared);
                }
            }

            return mask;
        }

        private static void ApplyMask(Color[] pixels, bool[] mask)
        {
            for (int i = 0; i < pixels.Length; ++i)
            {
                if(!mask[i])
                {
                    // Only alpha is cleared and RGB is kept; the array is changed in place, and
                    // the completion callback uploads that same array.
                    pixels[i].a = 0;
                }
            }
        }

        #endregion
    }
}
