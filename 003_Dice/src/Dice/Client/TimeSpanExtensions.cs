using System;

namespace Dice.Client
{
    public static class TimeSpanExtensions
    {
        /// <summary>
        /// Only the largest units are shown: "2d:4h:0m:10s", "8h:30m:30s", "1m:02s", "59s". Seconds
        /// are padded to two digits only when minutes are the largest unit.
        /// </summary>
        public static string FriendlyText(this TimeSpan span)
        {
            var days = (int)span.TotalDays;
            if (days != 0)
            {
                return string.Format("{0}d:{1}h:{2}m:{3}s", days, span.Hours, span.Minutes, span.Seconds);
            }
            if (span.Hours != 0)
            {
                return string.Format("{0}h:{1}m:{2}s", span.Hours, span.Minutes, span.Seconds);
            }
            if (span.Minutes != 0)
            {
                return string.Format("{0}m:{1:00}s", span.Minutes, span.Seconds);
            }
            return string.Format("{0}s", span.Seconds);
        }
    }
}
