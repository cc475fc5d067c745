using System;
using System.Linq;

namespace ZendeLia
{
    /// <summary>
    /// TimeSpan Extensions
    /// </summary>
    public static class TimeSpanEx
    {
        /// <summary>
        /// Time of day from total minutes in System.TimeSpan format.
        /// </summary>
        /// <param name="ts">System.TimeSpan to format.</param>
        /// <param name="Format">Format to apply; the default time format is used when empty.</param>
        /// <param name="TimeOfDay">Set to true to format the value as a time of day, otherwise format it as a full time span.</param>
        /// <returns>Formatted string representation of time of day measurement based on supplied format.</returns>
        /// <remarks>
        /// The format is read as hh:mm.<br />
        /// &nbsp; hh / h is replaced by the hour<br />
        /// &nbsp; mm / m is replaced by the minute<br />
        /// &nbsp; t / tt is the AM / PM designator, only valid with TimeOfDay flag set<br />
        /// &nbsp; With TimeOfDay set, zero is written as 00:00 and a full day as 24:00 (both 12:00 AM when a designator is used).<br />
        /// &nbsp; Without TimeOfDay, the value is written as total hours and minutes.<br />
        /// </remarks>
        public static string ToString(this TimeSpan ts, string Format, bool TimeOfDay)
        {
            // An empty or blank Format falls back to StaticMembers.timeFormat.
            string theFormat = string.IsNullOrWhiteSpace(Format) ? StaticMembers.timeFormat : Format;

            // Remove the one millisecond hourly marker before formatting...
            if (ts.Milliseconds == 1)
                ts = ts.Subtract(new TimeSpan(0, 0, 0, 0, 1));

            // The format is lower-cased before the midnight replacements, so "HH" and "MM" count
            // as hours and minutes too. "hh" is replaced before "h", "mm" before "m" and "tt"
            // before "t", or "hh" would become "1212".
            if (TimeOfDay)
            {
                // A midnight timespan in AM/PM formats understood to be "12:00 A", in 24 hour
                // formats "00:00".
                if (ts.TotalMinutes == 0.0D)
                {
                    if (theFormat.Contains('t'))
                        return theFormat.ToLower().Replace("hh", "12").Replace("mm", "00").Replace("h", "12").Replace("m", "0").Replace("tt", "AM").Replace("t", "A");
                    else
                        return theFormat.ToLower().Replace("hh", "00").Replace("mm", "00").Replace("h", "0").Replace("m", "0");
                }

                // A midnight timespan in 24 hour format understood to be "24:00".
                if (ts.TotalMinutes == 1440.0D)
                {
                    // With a designator, 24:00 is written as 12:00 AM, the same as zero.
                    if (theFormat.Contains('t'))
                        return theFormat.ToLower().Replace("hh", "12").Replace("mm", "00").Replace("h", "12").Replace("m", "0").Replace("tt", "AM").Replace("t", "A");
                    else
                        return theFormat.ToLower().Replace("hh", "24").Replace("mm", "00").Replace("h", "24").Replace("m", "0");
                }

                // Negative values have no time of day and give an empty string.
                if (ts.TotalMinutes < 0.0D)
                    return "";

                DateTime Date = new DateTime(); // Base date time of '01/01/0001 12:00:00 AM'
                // Whole minutes only: seconds are dropped and values past one day wrap, so 25:30
                // formats as 01:30 with "HH:mm".
                Date = Date.AddMinutes((int)ts.TotalMinutes);
                return Date.ToString(theFormat);
            }

            // Durations are written as total hours and minutes - no AM / PM allowed.
            theFormat = theFormat.ToLower().Replace("hh", "{0:D2}").Replace("mm", "{1:D2}").Replace("h", "{0:D}").Replace("m", "{1:D}");

            // Total hours may pass 24, so 1 day 2:05 with "hh:mm" gives "26:05". The inserted
            // placeholders hold no lower-case h or m, so the single-letter replacements leave them
            // alone.
            return string.Format(theFormat, (int)(ts.TotalMinutes / 60), (int)(ts.TotalMinutes % 60));
        }
    }
}
