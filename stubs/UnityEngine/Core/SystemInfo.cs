// Stand-in for the game engine's UnityEngine.SystemInfo: facts of the machine it runs on; no graphics device here.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        /// <summary>In the form the engine gives on phones, "NAME OS VERSION", which the game's device info parses.</summary>
        public static string operatingSystem
        {
            get { return "Linux OS " + Environment.OSVersion.Version; }
        }

        public static string deviceModel
        {
            get
            {
                string product = ReadFirstLine("/sys/devices/virtual/dmi/id/product_name");
                return string.IsNullOrEmpty(product) ? "PC" : product;
            }
        }

        /// <summary>As the engine does on desktops: a hash of the machine's identity, as hex.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = ReadFirstLine("/etc/machine-id");
                if (string.IsNullOrEmpty(id))
                {
                    id = Environment.MachineName;
                }
                using (SHA1 sha = SHA1.Create())
                {
                    return Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(id))).ToLowerInvariant();
                }
            }
        }

        /// <summary>Main memory in megabytes.</summary>
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }

        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static string graphicsDeviceVendor
        {
            get { return string.Empty; }
        }

        private static string ReadFirstLine(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadAllText(path).Trim() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public static class Caching
    {
        public static bool ready
        {
            get { return true; }
        }
    }
}
