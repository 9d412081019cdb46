namespace Dice.Client.Modules.Localization
{
    /// <summary>
    /// Represents a string in a source language, with an English default. This will be serialized into
    /// a file that gets translated into other languages.
    /// </summary>
    public class LocalizableString
    {
        /// <summary>
        /// Context sent with the string for translators.
        /// </summary>
        public string Context { get; set; }

        public string LocalizedValue { get; set; }
    }
}
