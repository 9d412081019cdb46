namespace Dice.Client.Modules.Localization
{
    /// <summary>
    /// Represents a string in a source language, with an English default. This will be serialized into
    /// a file that gets translated into other languages.
    /// </summary>
    public class LocalizableStringValue
    {
        /// <summary>
        /// Matches the value type read from the per-language strings file.
        /// </summary>
        public string LocalizedValue { get; set; }
    }
}
