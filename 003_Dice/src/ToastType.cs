/*
 * Toast kinds; NotSet is -1, so the remaining members number from 0.
 */
using UnityEngine;

public enum ToastType
{
    NotSet = -1,
    Achievement,
    DailyAchievement,
    EventCurrencyEarned,
    EventReward,
    RankedGameOver,
    Safe,
    Scratcher,
    VanityItemUnlocked,
    PassedBuddy
}
