// Stand-in for the game's content host: GET content-files/ITEM.zip answers a zip of the files the catalogue's
// "contentFiles" section lists for that downloadable content item. The art is not here: each picture is a small
// placeholder PNG of one colour, written here (the game reads only its size and bytes).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace GameServer
{
    public static class ContentFiles
    {
        public const string Prefix = "content-files/";

        /// <summary>The zip for a path "content-files/ITEM.zip", or null when the catalogue lists no such item.</summary>
        public static byte[] Zip(State s, string path)
        {
            if (!path.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase) || !path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)) return null;
            var item = path.Substring(Prefix.Length, path.Length - Prefix.Length - 4);
            var files = s.Cat<Dictionary<string, List<string>>>("contentFiles");
            List<string> names;
            if (files == null || !files.TryGetValue(item, out names)) return null;
            using (var ms = new MemoryStream())
            {
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (var name in names)
                    {
                        var bytes = name.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? Png(64, 64, (uint)name.GetHashCode()) : Encoding.UTF8.GetBytes(name);
                        using (var entry = zip.CreateEntry(name).Open()) entry.Write(bytes, 0, bytes.Length);
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>A PNG of one opaque colour (8-bit RGB).</summary>
        public static byte[] Png(int width, int height, uint rgb)
        {
            var raw = new byte[height * (1 + width * 3)];
            for (int y = 0, i = 0; y < height; y++)
            {
                raw[i++] = 0;
                for (int x = 0; x < width; x++, i += 3)
                {
                    raw[i] = (byte)(rgb >> 16); raw[i + 1] = (byte)(rgb >> 8); raw[i + 2] = (byte)rgb;
                }
            }
            byte[] idat;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
                idat = ms.ToArray();
            }
            var ihdr = BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray();
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                Chunk(png, "IHDR", ihdr);
                Chunk(png, "IDAT", idat);
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(BigEndian(data.Length), 0, 4);
            png.Write(typeAndData, 0, typeAndData.Length);
            png.Write(BigEndian((int)Crc32(typeAndData)), 0, 4);
        }

        private static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
