namespace Facet.Combinatorics
{
    /// <summary>
    /// Indicates whether items may repeat in a generated sequence.
    /// </summary>
    public enum GenerateOption
    {
        /// <summary>
        /// Zero is the default, so an unset option means without repetition.
        /// </summary>
        WithoutRepetition = 0,
        WithRepetition = 1
    }
}
