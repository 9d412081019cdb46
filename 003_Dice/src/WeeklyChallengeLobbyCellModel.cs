/*
 * Holds the data for one row of the weekly challenge lobby list: its kind, score, optional buddy,
 * sprites and rank.
 */
using System;
using TorneVik.Common;

public class WeeklyChallengeLobbyCellModel : ScrollableLobbyCellModel
{
    public enum CellType
    {
        Buddy,
        Milestone,
        EndGoal,
        Me
    }

    public CellType Type { get; set; }

    public UnityEngine.Sprite BackgroundTile { get; set; }
    public UserInfo Buddy { get; set; }
    public UnityEngine.Sprite RainbowTile { get; set; }
    public UnityEngine.Sprite Rank { get; set; }
    public bool IsRainbow { get; set; }
    public int CellRank { get; set; }

    public WeeklyChallengeLobbyCellModel()
    {
    }

    /// <summary>
    /// Score is a member of the base cell model.
    /// </summary>
    public WeeklyChallengeLobbyCellModel(CellType type, int score)
    {
        Type = type;
        Score = score;
    }

    /// <summary>
    /// Buddy rows need the user so the view model can load their name, picture and frame.
    /// </summary>
    public WeeklyChallengeLobbyCellModel(CellType type, int score, UserInfo buddy)
    {
        Type = type;
        Score = score;
        Buddy = buddy;
    }
}
