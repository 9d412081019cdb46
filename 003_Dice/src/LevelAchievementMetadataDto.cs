/// <summary>
/// Level number read from an achievement's metadata JSON by AchievementExtensions.
/// </summary>
public class LevelAchievementMetadataDto
{
    public int Level { get; set; }
}
