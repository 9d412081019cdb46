/// <summary>
/// Declares the achievement categories, each pinned to an explicit integer from 1 to 19 and listed
/// out of numeric order, so each member's meaning rests on its number, not its position.
/// </summary>
public enum AchievementGroup
{
    DailyAchievement = 1,
    Claim = 2,
    BasicMastery = 5,
    AtLeastXPoints = 4,
    Winning = 13,
    ThreeKind = 9,
    FourKind = 7,
    UpperSection = 12,
    LowerSection = 8,
    TrickPlay = 11,
    ExactlyXPoints = 6,
    Tournament = 10,
    DiceMasterShowdown = 3,
    VanityFrames = 14,
    VanityDice = 15,
    Levels = 16,
    unknown = 17,
    WeeklyChallenge = 18,
    PvPWagering = 19
};
