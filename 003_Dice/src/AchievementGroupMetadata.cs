/// <summary>
/// Achievement group and sort order, read from an achievement's metadata JSON.
/// </summary>
public class AchievementGroupMetadata
{
    public global::AchievementGroup AchievementGroup { get; set; }
    public int GroupSortOrder { get; set; }
}
