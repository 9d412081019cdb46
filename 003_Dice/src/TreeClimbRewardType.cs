/*
 * Tree climb reward kinds; Invalid is 0 and so the default value.
 */
using JetBrains.Annotations;

public enum TreeClimbRewardType
{
    Invalid,
    Fixed,
    Mystery,
    Timed,
    Grand
}
