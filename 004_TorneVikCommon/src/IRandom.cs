using System;

namespace TorneVik.Common
{
    /// <summary>
    /// Source of randomness, registered with CommonServiceFactory so tests can fix the sequence.
    /// </summary>
    public interface IRandom
    {
        Random Random { get; }
    }
}
