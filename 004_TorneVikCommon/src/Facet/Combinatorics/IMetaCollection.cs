using System.Collections.Generic;

namespace Facet.Combinatorics
{
    /// <summary>
    /// A collection of generated sequences.
    /// </summary>
    /// <typeparam name="T">The type of the collection items.</typeparam>
    internal interface IMetaCollection<T> : IEnumerable<IList<T>>
    {
        /// <summary>
        /// The number of generated sequences.
        /// </summary>
        long Count { get; }

        /// <summary>
        /// The generation option.
        /// </summary>
        GenerateOption Type { get; }

        /// <summary>
        /// The upper index.
        /// </summary>
        int UpperIndex { get; }

        /// <summary>
        /// The lower index.
        /// </summary>
        int LowerIndex { get; }
    }
}
