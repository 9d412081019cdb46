using System;

namespace TorneVik.Dice.Common
{
    /// <summary>
    /// Content that is published by a stable id.
    /// </summary>
    public interface IPublishable
    {
        String GetPublishableId();
    }
}
