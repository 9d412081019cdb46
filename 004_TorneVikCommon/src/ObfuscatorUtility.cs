namespace TorneVik.Common
{
    /// <summary>
    /// Keeps counts in memory in a masked form, so they cannot be found by searching memory for
    /// the plain number. UnobfuscateValue(ObfuscateValue(n)) == n for every int n.
    /// </summary>
    public static class ObfuscatorUtility
    {
        private const int Mask = 0x5A3C96E1;

        public static double ObfuscateValue(int value)
        {
            return value ^ Mask;
        }

        public static int UnobfuscateValue(double value)
        {
            return (int)value ^ Mask;
        }
    }
}
