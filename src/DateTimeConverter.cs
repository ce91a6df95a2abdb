/*
 * Turns a timestamp string into a Vietnamese phrase that says how long ago it was, measured
 * against the local clock.
 */
using System;
using System.Globalization;

public static class DateTimeConverter
{
    public static string ToNow(string time)
    {
        DateTime date;
        if (string.IsNullOrEmpty(time))
            return time;
        // Three parses are tried in turn: the exact server format, then an invariant-culture
        // parse, then the current culture. Null, empty or unparsable text comes back unchanged.
        if (!DateTime.TryParseExact(time, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
            && !DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
            && !DateTime.TryParse(time, out date))
            return time;

        // A future date gives a negative span, which is below one minute, so it reads as just now.
        TimeSpan ago = DateTime.Now - date;
        if (ago.TotalMinutes < 1)
            return "Vừa xong";
        if (ago.TotalHours < 1)
            return (int)ago.TotalMinutes + " phút trước";
        // For example, a date 90 minutes back has TotalHours 1.5 and TotalDays below 1, so the
        // result is "1 giờ trước".
        if (ago.TotalDays < 1)
            return (int)ago.TotalHours + " giờ trước";
        return (int)ago.TotalDays + " ngày trước";
    }
}
