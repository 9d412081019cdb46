/*
 * Holds a texture as a width, a height and a flat float array of RGBA values, four floats per
 * pixel. It converts to and from Unity Texture2D pixels and to and from a byte array. ToBytes
 * writes a "RawTexture" tag string, the width, the height, the pixel byte count and then the raw
 * float bytes. Create reads the same layout back and returns null when the tag does not match.
 */
using System;
using System.IO;
using UnityEngine;

namespace Dice.Client
{
    /// <summary>
    /// A serializable UnityEngine.Texture2D lite object
    /// </summary>
    public class RawTexture
    {
        public RawTexture() {}

        public RawTexture(Texture2D texture)
        {
            Init(texture.width, texture.height, texture.GetPixels());
        }

        public RawTexture(int width, int height, Color[] colors)
        {
            Init(width, height, colors);
        }

        /// <summary>
        /// The pixel bytes are copied straight into the float array, so they must have the same
        /// float byte layout that ToBytes produced.
        /// </summary>
        public static RawTexture Create(byte[] data)
        {
            RawTexture result = null;

            using (MemoryStream model = new MemoryStream(data))
            using (BinaryReader reader = new BinaryReader(model))
            {
                string check = reader.ReadString();

                if (check == "RawTexture")
                {
                    result = new RawTexture();
                    result.Width = reader.ReadInt32();
                    result.Height = reader.ReadInt32();
                    int pixelReadLength = reader.ReadInt32();
                    byte[] pixelData = reader.ReadBytes(pixelReadLength);
                    // Four bytes per float: a 2x2 texture is stored as 16 floats written as 64
                    // bytes, which read back as 16 floats here.
                    result.Pixels = new float[pixelReadLength / 4];
                    Buffer.BlockCopy(pixelData, 0, result.Pixels, 0, pixelData.Length);
                }
            }

            return result;
        }

        private void Init(int width, int height, Color[] colors)
        {
            this.Width = width;
            this.Height = height;
            this.Pixels = new float[colors.Length * 4];

            // j moves four floats per color, so color 1 fills Pixels[4] to Pixels[7].
            for (int i = 0, j = 0; i < colors.Length; ++i, j += 4)
            {
                Pixels[j] = colors[i].r;
                Pixels[j + 1] = colors[i].g;
                Pixels[j + 2] = colors[i].b;
                Pixels[j + 3] = colors[i].a;
            }
        }

        public Color[] Colors
        {
            get
            {
                // Builds Width*Height colors, so Pixels must hold at least four floats per pixel.
                Color[] result = new Color[Width * Height];

                for (int i = 0, j = 0; i < Width * Height; ++i, j += 4)
                {
                    result[i] = new Color(Pixels[j], Pixels[j + 1], Pixels[j + 2], Pixels[j + 3]);
                }

                return result;
            }
        }

        public Texture2D ToTexture()
        {
            // ARGB32 keeps 8 bits per channel, so the float values are rounded here. Apply(true,
            // true) uploads the pixels and then marks the texture no longer readable from script.
            Texture2D texture2d = new Texture2D(Width, Height, TextureFormat.ARGB32, false);
            texture2d.SetPixels(Colors);
            texture2d.Apply(true, true);
            return texture2d;
        }

        public byte[] ToBytes()
        {
            byte[] result = null;

            using (MemoryStream model = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(model))
                {
                    writer.Write("RawTexture");
                    writer.Write(Width);
                    writer.Write(Height);

                    var pixelWriteLength = Pixels.Length * 4;
                    byte[] pixelData = new byte[pixelWriteLength];
                    Buffer.BlockCopy(Pixels, 0, pixelData, 0, pixelData.Length);
                    writer.Write(pixelWriteLength);
                    writer.Write(pixelData);
                }

                result = model.ToArray();
            }

            return result;
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public float[] Pixels { get; set; }
    }
}
