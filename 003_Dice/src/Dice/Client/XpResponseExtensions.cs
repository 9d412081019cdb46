/*
 * Look up XP and level by user id and return -1 when the map is null or has no entry for that
 * user.
 */
using TorneVik.Common;

namespace Dice.Client
{
    public static class XpResponseExtensions
    {
        public static int GetXpByUserId(this XpResponse response, int userId)
        {
            // Starting at -1 keeps an unknown user distinct from a stored value of 0.
            int value = -1;
            if (response.XpByUser != null)
            {
                int storedValue;
                if (response.XpByUser.TryGetValue(userId, out storedValue))
                {
                    value = storedValue;
                }
            }
            return value;
        }

        public static int GetLevelByUserId(this XpResponse response, int userId)
        {
            int value = -1;
            if (response.LevelByUser != null)
            {
                int storedValue;
                if (response.LevelByUser.TryGetValue(userId, out storedValue))
                {
                    value = storedValue;
                }
            }
            return value;
        }
    }
}
