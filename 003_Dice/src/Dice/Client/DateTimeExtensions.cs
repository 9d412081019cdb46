using System;
using System.Globalization;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;

namespace Dice.Client
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Compares with the device clock (UTC), which may differ a little from
        /// NetworkService.ApproximateServerTime.
        /// </summary>
        public static bool IsFuture(this DateTime dateTime)
        {
            var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
            return utc > DateTime.UtcNow;
        }

        /// <summary>
        /// Formats with the culture of the game's current language; "h:mm tt" gives "9:05 PM" in
        /// English. An unknown language formats invariantly.
        /// </summary>
        public static string LocalizedTime(this DateTime dateTime, string format)
        {
            CultureInfo culture;
            try
            {
                culture = CultureInfo.GetCultureInfo(LocalizationManager.CurrentLanguageCode ?? string.Empty);
            }
            catch (CultureNotFoundException)
            {
                culture = CultureInfo.InvariantCulture;
            }
            return dateTime.ToString(format, culture);
        }

        /// <summary>
        /// Time since the given server time in whole units, with the texts the "last seen" line
        /// uses: "3 Days Ago", "1 Day Ago", "2 Hours Ago", "1 Hour Ago", "12 Minutes Ago".
        /// </summary>
        public static string LocalizedTimeSince(this DateTime dateTime)
        {
            TimeSpan t = NetworkService.ApproximateServerTime - dateTime;
            if (t.Days > 1)
            {
                return string.Format(LocalizationManager.GetString("#DaysAgo", "{0} Days Ago", "Shown when a user has been logged off for multiple days"), t.Days);
            }
            if (t.Days == 1)
            {
                return LocalizationManager.GetString("OneDayAgo", "1 Day Ago", "Shown when a user has been logged off for one day.");
            }
            if (t.Hours > 1)
            {
                return string.Format(LocalizationManager.GetString("#HoursAgo", "{0} Hours Ago", "Shown when a user has been logged off for multiple hours"), t.Hours);
            }
            if (t.Hours == 1)
            {
                return LocalizationManager.GetString("OneHourAgo", "1 Hour Ago", "Shown when a user has been logged off for 1 hours");
            }
            return string.Format(LocalizationManager.GetString("#MinutesAgo", "{0} Minutes Ago", "Shown when a user has been logged off for multiple minutes"), Math.Max(0, t.Minutes));
        }
    }
}
