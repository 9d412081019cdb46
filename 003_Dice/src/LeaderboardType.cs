using UnityEngine;

/// <summary>
/// Global is 0 and so the default, and Buddy is 1.
/// </summary>
public enum LeaderboardType
{
    /// <summary>
    /// Leader board with all players
    /// </summary>
    Global,
    /// <summary>
    /// Show main player and all his buddies.
    /// </summary>
    Buddy
}
