using System;
using System.Globalization;
using System.Linq;

namespace ZendeLia
{
    /// <summary>
    /// Common extensions for the string class allows for additional operations to the native string class.
    /// </summary>
    public static class StringEx
    {
        /// <summary>
        /// Determines whether the characters in this string are all digits.
        /// </summary>
        /// <param name="theString">String to search.</param>
        /// <returns>true if the characters in this instance are all digits; otherwise, false.</returns>
        /// <remarks>This method will return true for an empty string.</remarks>
        public static bool ContainsOnlyDigits(this string theString)
        {
            // TrimStart removes the whole leading run of ASCII digits, and anything left over
            // means a non-digit was found. "12a3" leaves "a3", so the result is false. A null
            // string throws.
            return theString.TrimStart("0123456789".ToCharArray()).Length == 0;
        }

        /// <summary>
        /// Determines whether the characters in this string all contained in the list of characters.
        /// </summary>
        /// <param name="theString">String to search.</param>
        /// <param name="characters">String of characters to search in.</param>
        /// <returns>true if the characters in this instance are all in the list of characters; otherwise, false.</returns>
        /// <remarks>This method will return true for an empty string.</remarks>
        public static bool ContainsOnly(this string theString, string characters)
        {
            // An empty character list makes TrimStart strip white space instead, so then only
            // blank strings pass.
            return theString.TrimStart(characters.ToCharArray()).Length == 0;
        }

        /// <summary>
        /// Determines whether the characters in this string all contained in the list of characters.
        /// </summary>
        /// <param name="theString">String to search.</param>
        /// <param name="characters">Array of characters to search in.</param>
        /// <returns>true if the characters in this instance are all in the list of characters; otherwise, false.</returns>
        /// <remarks>This method will return true for an empty string.</remarks>
        public static bool ContainsOnly(this string theString, char[] characters)
        {
            // A null or empty array makes TrimStart strip white space instead, so then only blank
            // strings pass.
            return theString.TrimStart(characters).Length == 0;
        }

        /// <summary>
        /// Determines whether any of the characters in the list of characters are found in the string.
        /// </summary>
        /// <param name="theString">String to search.</param>
        /// <param name="characters">Array of characters to search.</param>
        /// <returns>true if any of the characters are found; otherwise, false.</returns>
        /// <remarks>This method will return false for an empty string.</remarks>
        public static bool ContainsAny(this string theString, char[] characters)
        {
            // Stops at the first hit. An empty character array gives false.
            foreach (char theCharacter in characters)
                if (theString.Contains(theCharacter)) return true;

            return false;
        }

        /// <summary>
        /// Replaces substrings found in theString.
        /// </summary>
        /// <param name="theString">String to process.</param>
        /// <param name="oldValues">Array of strings to search.</param>
        /// <param name="newValues">Array of new values to be used.</param>
        /// <returns>The replaced string.</returns>
        /// <remarks>
        /// If a new value is not provided (specifically, newValues array length is less than oldValues array length),
        /// the existing old value will be removed.
        /// </remarks>
        public static string Replace(this string theString, string[] oldValues, string[] newValues)
        {
            // Pairs are applied in order to the running result, so the output of one pair can be
            // matched by a later old value. An empty old value makes string.Replace throw.
            for (int i = 0; i < oldValues.Length; i++)
            {
                // When newValues is null or too short, the unpaired old values are removed,
                // because string.Replace drops matches when the new value is null.
                if (newValues != null && i < newValues.Length)
                    theString = theString.Replace(oldValues[i], newValues[i]);
                else
                    theString = theString.Replace(oldValues[i], null);
            }

            return theString;
        }

        /// <summary>
        /// Determines whether the beginning of a string instance matches any of the characters in the list of characters.
        /// </summary>
        /// <param name="theString">String to search.</param>
        /// <param name="characters">Array of characters to search.</param>
        /// <returns>true if theString begins with any of the characters in the list of characters; otherwise, false.</returns>
        /// <remarks>This method will return false for an empty string.</remarks>
        public static bool StartsWithAny(this string theString, char[] characters)
        {
            foreach (char theCharacter in characters)
                if (theString.StartsWith(new string(theCharacter, 1))) return true;

            return false;
        }

        /// <summary>
        /// Takes characters that match list provided.
        /// </summary>
        /// <param name="theString">String to search.</param>
        /// <param name="characters">Array of characters to match.</param>
        /// <returns>String of all found characters.</returns>
        public static string TakeOnly(this string theString, char[] characters)
        {
            string matchingStr = "";

            // Keeps order and repeats, so "a1b2c3" with the digit list gives "123".
            foreach (char theCharacter in theString.ToCharArray())
                if (characters.Contains(theCharacter))
                    matchingStr += theCharacter.ToString();

            return matchingStr;
        }

        /// <summary>
        /// Converts leading alphabet characters of string to a double-precision floating point value.
        /// </summary>
        /// <param name="theString">String to convert.</param>
        /// <returns>A double-precision floating point value equivalent to leading alphabet characters of string.</returns>
        /// <remarks>
        /// This function will convert the leading letters, digits and spaces of the provided string into a double-precision
        /// floating point number. Only the leading characters are used, as full string comparison is rather slow and not
        /// required for most applications these functions are needed.
        /// </remarks>
        public static double ToAlphaCode(this string theString)
        {
            // There is no way to get a code for an empty string, so we'll return the min value for this case...
            if (string.IsNullOrWhiteSpace(theString)) return Double.MinValue;

            // Count of kept characters before the first '.'. Zero means none was seen, so a '.'
            // before any kept character is ignored.
            int DecimalPoint = 0;
            var Base66String = string.Empty;
            ulong Radix = 1;
            ulong Code = 0;

            for (int x = 0; x < theString.Length; x++)
            {
                if (DecimalPoint == 0 && theString[x] == '.')
                    DecimalPoint = Base66String.Length;

                // Only spaces and ASCII letters and digits are kept. Punctuation and other
                // characters are skipped without ending the scan.
                if (theString[x] == ' ' || (theString[x] < 128 && char.IsLetterOrDigit(theString, x)))
                {
                    Base66String += theString[x];

                    // At most ten characters are kept, or nine once a '.' has been counted. Ten
                    // base-66 digits stay below 2^64.
                    if (Base66String.Length >= (DecimalPoint == 0 ? 10 : 9))
                        break;
                }
            }

            // If no usable letters were found, return min value for this case...
            if (string.IsNullOrWhiteSpace(Base66String)) return Double.MinValue;

            // Each kept character is a base-66 digit, with the first character lowest: space is 1,
            // '0'-'9' are 2-11, 'A'-'Z' are 12-37 and 'a'-'z' are 38-63. "AB" gives 12 + 13*66 =
            // 870.
            for (int x = 0; x < Base66String.Length; x++)
            {
                if (Base66String[x] == ' ')
                    Code += Radix;
                else if (char.IsDigit(Base66String, x))
                    Code += (ulong)(Base66String[x] - '0' + 2) * Radix;
                else if (char.IsUpper(Base66String, x))
                    Code += (ulong)(Base66String[x] - 'A' + 12) * Radix;
                else
                    Code += (ulong)(Base66String[x] - 'a' + 38) * Radix;

                Radix *= 66;
            }

            // Exponential notation creates less accurate results because of repeated multiplication operations that are performed during
            // precision shifting - but the exponential notation allows for a greater range of values to be encoded, if needed.
            if (DecimalPoint != 0)
                Code += ((ulong)DecimalPoint + 66) * 23762680013799936ul;

            // The bits above 52 become a binary exponent, and the low 52 bits become a mantissa in
            // [0.5, 1) with its top bit forced on. "A" has Code 12 and exponent 0, so it returns
            // just over 0.5.
            var Exponent = (int)(Code >> 52);

            return (Code & 0xfffffffffffff | 0x10000000000000) / (double)(1ul << 53) * Math.Pow(2, Exponent);
        }

        /// <summary>
        /// Converts leading characters of string to a date-time value.
        /// </summary>
        /// <param name="theString">String to convert.</param>
        /// <returns>A System.DateTime value equivalent to leading characters of string.</returns>
        /// <remarks>
        /// The following supported formats are described below.<br />
        ///	  Legacy Date:       yyyymmddhhnn (hh is hour of day w/ 24 equated to midnight, nn is minutes)<br />
        ///	  Short Legacy Date: yyyymmdd<br />
        /// All nines and all zeros equate to the maximum and minimum date; any other value returns an empty date.<br />
        /// </remarks>
        public static DateTime ToDateTime(this string theString)
        {
            // Any other length returns the default DateTime. A null string throws.
            if (theString.Length == 8 || theString.Length == 12)
            {
                // An 8-digit date gets hour and minute 00, so it parses as midnight with no time
                // marker.
                if (theString.Length == 8)
                    theString += "0000"; // Legacy dates have explicitly defined formats.

                // Checked after padding, so the 8-digit forms "99999999" and "00000000" match too.
                if (theString.Equals("999999999999"))
                    return DateTime.MaxValue.Date;

                if (theString.Equals("000000000000"))
                    return DateTime.MinValue.Date;

                int value = 0;
                int year = 0, month = 0, day = 0, hour = 0, minute = 0;

                // Do range checks where necessary to ensure date/time is within proper range.
                if (int.TryParse(theString.Substring(0, 4), out value))
                    year = value.ValidateRange(DateTime.MinValue.Year, DateTime.MaxValue.Year);

                // The month is parsed before the day so the day bound can use the month's length.
                // For December of the last year 31 is used, because AddMonths(1) there would pass
                // DateTime.MaxValue and throw.
                if (int.TryParse(theString.Substring(4, 2), out value))
                    month = value.ValidateRange(1, 12);

                // Clamp day to last day of month. Without a year and month the day stays 0, so the
                // empty date is returned.
                if (year > 0 && month > 0 && int.TryParse(theString.Substring(6, 2), out value))
                    day = value.ValidateRange(1, (year >= DateTime.MaxValue.Year && month == 12) ? 31 : new DateTime(year, month, 1).AddMonths(1).AddDays(-1).Day);

                // Hour 24 is accepted here as the end-of-day marker handled below.
                if (int.TryParse(theString.Substring(8, 2), out value))
                    hour = value.ValidateRange(0, 24);

                if (int.TryParse(theString.Substring(10, 2), out value))
                    minute = value.ValidateRange(0, 59);

                if (year > 0 && month > 0 && day > 0)
                {
                    // Hour 24 means the midnight that ends this day, so it becomes 00:00 of the
                    // next day. "202403152400" gives 2024-03-16 00:00:00.001.
                    var isHourlyMarker = hour == 24;

                    if (isHourlyMarker)
                    {
                        hour = 0;
                        minute = 0;
                    }

                    // One millisecond marks a value that carries a time or the hour-24 marker,
                    // while pure dates keep zero. "20240315" gives 2024-03-15 00:00:00.000 and
                    // "202403150930" gives 09:30:00.001.
                    DateTime dateTime = new DateTime(year, month, day, hour, minute, 0, isHourlyMarker || (hour > 0 || minute > 0) ? 1 : 0);

                    // The last date is not moved forward, because AddDays would throw there.
                    if (isHourlyMarker && dateTime < DateTime.MaxValue.Date)
                        dateTime = dateTime.AddDays(1);

                    return dateTime;
                }
            }

            return new DateTime();
        }

        /// <summary>
        /// Converts leading characters of string to a date-time value with explicit hourly marker.
        /// </summary>
        /// <param name="theString">String to convert.</param>
        /// <param name="Hourly">Flags to explicitly use hourly date marker.</param>
        /// <returns>A System.DateTime value equivalent to leading characters of string.</returns>
        /// <remarks>
        /// This conversion function attempts to parse the supported date formats and convert them to a date-time value.
        /// The following supported formats are described below. Note that a "\" character in any of the date and time formats
        /// indicates a range of candidate delimiters, e.g., "/:-., ".<br /><br />
        /// Synonymous calls which represent the current date and time:<br />
        ///	  "."<br />
        ///	  "Now"<br />
        /// <br />
        /// Offsets from the current date can be given with a leading sign, e.g.:<br />
        ///	  "-2M-22"   - Represents two months and twenty-two days before the first day of the current month.<br />
        ///	  "-5"       - Represents five days ago.<br />
        /// <br />
        ///	  "mmyy"     - {month number}{2-digit year}, e.g., "0314" - March of 2014.<br />
        ///	  "m\yy"     - {month number}\{year}, e.g., "3\14" - March of 2014.<br />
        ///	  "mm/dd/yy" - Dotted date (ordered as in the system date format).<br />
        /// <br />
        ///	  Legacy Date:       yyyymmddhhnn (hh is hour of day w/ 24 equated to midnight, nn is minutes)<br />
        ///	  Digit Date:        yymmdd or yyyymmdd (ordered as in the system date format)<br />
        /// <br />
        ///	  Dotted Date Time:  (date)\hh\nn (dotted date followed by time; a time of 24:00 is used as hourly midnight)<br />
        /// <br />
        ///	  System Date:       (any date format understood by the system)<br />
        /// </remarks>
        public static DateTime ToDateTime(this string theString, bool Hourly)
        {
            // Accounting for blank string case...
            if (string.IsNullOrWhiteSpace(theString))
                return new DateTime();

            // Accounting for synonymous current time operators...
            if (string.Compare(theString, ".") == 0 || string.Compare(theString, "Now", true) == 0)
            {
                // With Hourly the time is kept to the minute and marked with one millisecond;
                // without it the result is today at midnight.
                DateTime Date = DateTime.Now;
                return new DateTime(Date.Year, Date.Month, Date.Day, Hourly ? Date.Hour : 0, Hourly ? Date.Minute : 0, 0, Hourly ? 1 : 0);
            }

            // Every exception from int.Parse, the DateTime constructor or DateTime.Parse below
            // ends in the catch, which returns the default DateTime.
            try
            {
                // If string starts with "+" or "-" then next value will be months or possibly offset in days (in format "{month}M{day}" or "{days}") to current date
                string extraChars = theString.TrimStart("0123456789+-mM".ToCharArray());
                // Length of the leading run of digits, signs and 'm'/'M'. The offset forms must
                // fit inside this run.
                int digitCount = theString.Length - extraChars.Length;

                if (digitCount > 0 && (theString[0] == '+' || theString[0] == '-'))
                {
                    int months = 0;
                    int days = 0;

                    // Splitting on 'm'/'M' gives two parts for "{months}M{days}" and one part for
                    // plain days. More parts fall through to the other formats.
                    string[] dateParts = theString.Substring(0, digitCount).Split('m', 'M');

                    if (dateParts.Length == 2)
                    {
                        if (dateParts[0] == string.Empty)
                            dateParts[0] = "0";

                        if (dateParts[1] == string.Empty)
                            dateParts[1] = "0";

                        months = int.Parse(dateParts[0]);
                        days = int.Parse(dateParts[1]);

                        DateTime currDate = DateTime.Now;
                        // Counts from the first of the current month, and a positive day count is
                        // one-based. "+1M5" is the 5th of next month, while "-2M-22" steps back 22
                        // days from the first of the month two months ago.
                        return new DateTime(currDate.Year, currDate.Month, 1, Hourly ? currDate.Hour : 0, Hourly ? currDate.Minute : 0, 0, Hourly ? 1 : 0).AddMonths(months).AddDays(days > 0 ? days - 1 : days);
                    }
                    else if (dateParts.Length == 1)
                    {
                        if (dateParts[0] == string.Empty)
                            dateParts[0] = "0";

                        days = int.Parse(dateParts[0]);

                        DateTime currDate = DateTime.Now;
                        // Offset from today: "-5" is five days ago and "+0" is today.
                        return new DateTime(currDate.Year, currDate.Month, currDate.Day, Hourly ? currDate.Hour : 0, Hourly ? currDate.Minute : 0, 0, Hourly ? 1 : 0).AddDays(days);
                    }
                }

                // See if any special formats fit against string...
                extraChars = theString.TrimStart("0123456789".ToCharArray());
                // Only an all-digit string of 4, 6, 8 or 12 digits uses the digit formats. Other
                // lengths move on.
                digitCount = theString.Length - extraChars.Length;

                // If string contains only digits of a supported length, parse it as a digit date...
                if (digitCount == theString.Length && (digitCount == 4 || digitCount == 6 || digitCount == 8 || digitCount == 12))
                {
                    switch (digitCount)
                    {
                        // mmyy: "0314" is month 03 with the two-digit year 14 passed through
                        // IncludeCentury, on day 1.
                        case 4:
                            // Value contains month and a 2 digit year.
                            return new DateTime(int.Parse(theString.Substring(2, digitCount - 2)).IncludeCentury(), int.Parse(theString.Substring(0, 2)), 1, 0, 0, 0, Hourly ? 1 : 0);
                        case 6:
                            // Value contains year, month and day values with a 2 digit year.
                            string dateFormat = StaticMembers.dateFormat.ToLower();
                            // Field order comes from the first 'y', 'm' and 'd' in the lower-cased
                            // system date format. Any order other than dmy or ymd is read as mdy.
                            int yearIndex = dateFormat.IndexOf('y');
                            int monthIndex = dateFormat.IndexOf('m');
                            int dayIndex = dateFormat.IndexOf('d');

                            if (dayIndex < monthIndex && monthIndex < yearIndex) // dmy format
                                return new DateTime(int.Parse(theString.Substring(4, digitCount - 4)).IncludeCentury(), int.Parse(theString.Substring(2, 2)), int.Parse(theString.Substring(0, 2)), 0, 0, 0, Hourly ? 1 : 0);

                            if (yearIndex < monthIndex && monthIndex < dayIndex) // ymd format
                                return new DateTime(int.Parse(theString.Substring(0, 2)).IncludeCentury(), int.Parse(theString.Substring(2, 2)), int.Parse(theString.Substring(4, digitCount - 4)), 0, 0, 0, Hourly ? 1 : 0);

                            // otherwise (assume mdy format)
                            return new DateTime(int.Parse(theString.Substring(4, digitCount - 4)).IncludeCentury(), int.Parse(theString.Substring(0, 2)), int.Parse(theString.Substring(2, 2)), 0, 0, 0, Hourly ? 1 : 0);
                        // Eight digits carry a four-digit year, so there is no century step.
                        // "15032024" (dmy), "20240315" (ymd) and "03152024" (mdy) all give
                        // 2024-03-15.
                        case 8:
                            // Value contains year, month and day values.
                            dateFormat = StaticMembers.dateFormat.ToLower();
                            yearIndex = dateFormat.IndexOf('y');
                            monthIndex = dateFormat.IndexOf('m');
                            dayIndex = dateFormat.IndexOf('d');

                            if (dayIndex < monthIndex && monthIndex < yearIndex) // dmy format
                                return new DateTime(int.Parse(theString.Substring(4, digitCount - 4)), int.Parse(theString.Substring(2, 2)), int.Parse(theString.Substring(0, 2)), 0, 0, 0, Hourly ? 1 : 0);

                            if (yearIndex < monthIndex && monthIndex < dayIndex) // ymd format
                                return new DateTime(int.Parse(theString.Substring(0, 4)), int.Parse(theString.Substring(4, 2)), int.Parse(theString.Substring(6, digitCount - 6)), 0, 0, 0, Hourly ? 1 : 0);

                            // otherwise (assume mdy format)
                            return new DateTime(int.Parse(theString.Substring(4, digitCount - 4)), int.Parse(theString.Substring(0, 2)), int.Parse(theString.Substring(2, 2)), 0, 0, 0, Hourly ? 1 : 0);
                        case 12:
                            // Twelve digits use the legacy yyyymmddhhnn rules, where Hourly is not
                            // applied.
                            return ToDateTime(theString);
                    }
                }

                // Strings containing month or weekday names are parsed exactly against the system
                // formats and rewritten with a numeric month and day, so the split below sees only
                // numbers. If the exact parse fails, the string is used as it is.
                string MaskedDateString = theString;

                // Convert common date formats to the explicit system date format...
                if (!ContainsOnly(theString, "0123456789:/-,.\\ ".ToCharArray()))
                {
                    DateTime testDate;

                    // MMMM must be replaced before MMM, and dddd before ddd, or the longer pattern
                    // is only partly shortened ("MMMM" would turn into "MMM").
                    if (DateTime.TryParseExact(theString, new[] { StaticMembers.dateFormat, StaticMembers.dateTimeFormat, StaticMembers.dateFormat + " " + StaticMembers.longTimeFormat }, CultureInfo.InvariantCulture, DateTimeStyles.None, out testDate))
                        MaskedDateString = testDate.ToString(Replace(StaticMembers.dateFormat + " " + StaticMembers.longTimeFormat, new[] { "MMMM", "MMM", "dddd", "ddd" }, new[] { "MM", "MM", "dd", "dd" }));
                }

                // Space is one of the separators, so a time and the space after it belong to the
                // run. "3/15/2024 11:30 PM" leaves "PM" in extraChars.
                extraChars = MaskedDateString.TrimStart("0123456789:/-,.\\ ".ToCharArray());
                digitCount = MaskedDateString.Length - extraChars.Length;

                // Found some valid digits, parse dotted date (generally one of several supported date formats). Also recognizes dates with times or
                // values that look just like month \ year values (e.g., "3\14" = March of 2014)...
                if (digitCount > 0)
                {
                    // TrimEnd drops the space before a suffix so it does not add an empty part.
                    // Empty parts from doubled separators are read as 0 below.
                    string[] dateParts = MaskedDateString.Substring(0, digitCount).TrimEnd(' ').Split(":/-,.\\ ".ToCharArray());

                    switch (dateParts.Length)
                    {
                        // Two parts are month then year. "3/14" is month 3 of year 14 after
                        // IncludeCentury, on day 1.
                        case 2:
                            // Exactly two date sections, assumed to be month \ year partial date specification.
                            if (dateParts[0] == string.Empty)
                                dateParts[0] = "0";

                            if (dateParts[1] == string.Empty)
                                dateParts[1] = "0";

                            return new DateTime(int.Parse(dateParts[1]).IncludeCentury(), int.Parse(dateParts[0]), 1, 0, 0, 0, Hourly ? 1 : 0);
                        case 3:
                            // Exactly three date sections, assumed to be a regular date format.
                            if (dateParts[0] == string.Empty)
                                dateParts[0] = "0";

                            if (dateParts[1] == string.Empty)
                                dateParts[1] = "0";

                            if (dateParts[2] == string.Empty)
                                dateParts[2] = "0";

                            // Same field order rule as the digit formats above.
                            string dateFormat = StaticMembers.dateFormat.ToLower();
                            int yearIndex = dateFormat.IndexOf('y');
                            int monthIndex = dateFormat.IndexOf('m');
                            int dayIndex = dateFormat.IndexOf('d');

                            if (dayIndex < monthIndex && monthIndex < yearIndex) // dmy format
                                return new DateTime(int.Parse(dateParts[2]).IncludeCentury(), int.Parse(dateParts[1]), int.Parse(dateParts[0]), 0, 0, 0, Hourly ? 1 : 0);

                            if (yearIndex < monthIndex && monthIndex < dayIndex) // ymd format
                                return new DateTime(int.Parse(dateParts[0]).IncludeCentury(), int.Parse(dateParts[1]), int.Parse(dateParts[2]), 0, 0, 0, Hourly ? 1 : 0);

                            // otherwise (assume mdy format)
                            return new DateTime(int.Parse(dateParts[2]).IncludeCentury(), int.Parse(dateParts[0]), int.Parse(dateParts[1]), 0, 0, 0, Hourly ? 1 : 0);
                        // For four to six parts, the first three are the date and the fourth and
                        // fifth are hour and minute. A sixth part is ignored.
                        case 4:
                        case 5:
                        case 6:
                            // Rebuilt with '/' so the recursive call takes the three-part path. It
                            // is parsed without Hourly, so only the date is used.
                            DateTime Date = (dateParts[0] + "/" + dateParts[1] + "/" + dateParts[2]).ToDateTime(false);
                            // Any hour text turns on Hourly.
                            Hourly = Hourly || dateParts[3].Length > 0;

                            // extraChars supplies an AM/PM suffix, so "11" + ":30" + "PM" gives
                            // 23:30. With TimeOfDay set, both 00:00 and 24:00 come back as one
                            // full day.
                            TimeSpan Time = (dateParts[3] + (dateParts.Length > 4 ? ":" + dateParts[4] : null) + extraChars).ToTimeSpan(true);

                            // A full day means the midnight that ends the date, so "3/15/2024
                            // 24:00" gives 2024-03-16 00:00:00.001.
                            bool isHourlyMarker = Hourly && Time == new TimeSpan(1, 0, 0, 0);

                            DateTime parsedDate = new DateTime(Date.Year, Date.Month, Date.Day, isHourlyMarker ? 0 : Time.Hours, Time.Minutes, 0, isHourlyMarker || Time.Hours > 0 || Time.Minutes > 0 ? 1 : 0);
                            // The last date is not moved forward, because AddDays would throw
                            // there.
                            if (isHourlyMarker && parsedDate.Date < DateTime.MaxValue.Date)
                                parsedDate = parsedDate.AddDays(1);

                            return parsedDate;
                    }
                }

                // Reached when no format above matched. It uses the current culture and keeps hour
                // and minute only with Hourly.
                DateTime fallbackDate = DateTime.Parse(theString); // Attempts to parse full date or time
                return new DateTime(fallbackDate.Year, fallbackDate.Month, fallbackDate.Day, Hourly ? fallbackDate.Hour : 0, Hourly ? fallbackDate.Minute : 0, 0, Hourly ? 1 : 0);
            }
            catch
            {
                return new DateTime();
            }
        }

        /// <summary>
        /// Converts the leading characters of string to a System.TimeSpan value.
        /// </summary>
        /// <param name="theString">String to convert.</param>
        /// <param name="TimeOfDay">Flags if time value is part of AM\PM or 24 hour date to handle special-case crossover compensation.</param>
        /// <returns>A System.TimeSpan value equivalent to leading characters of string.</returns>
        /// <remarks>
        /// This conversion function attempts to parse the supported time formats and convert them to a time span value.
        /// The following supported formats are described below. Note that a "\" character in any of the time formats
        /// indicates a range of candidate delimiters, e.g., "/:-., ".<br />
        ///	  Military Time:      hnn or hhnn (with optional "P" / "PM" suffix to add 12 hours)<br />
        ///	  Legacy Date Time:   yyyymmddhhnn (only the time portion is used)<br />
        /// <br />
        ///	  "[dd\]hh\nn AM\PM" (dd is optional days, hh is hours, nn is minutes,<br />
        ///	                    and an optional "PM" flag adds 12 hours to the time value)<br />
        /// <br />
        /// With TimeOfDay set, midnight is returned as a full day (24:00).<br />
        /// </remarks>
        public static TimeSpan ToTimeSpan(this string theString, bool TimeOfDay)
        {
            // Accounting for blank string case...
            if (string.IsNullOrWhiteSpace(theString))
                return new TimeSpan();

            // Accounting for synonymous current time operators...
            if (string.Compare(theString, ".") == 0 || string.Compare(theString, "Now", true) == 0)
            {
                DateTime Date = DateTime.Now;

                // At exactly midnight with TimeOfDay the result is a full day (24:00), the same
                // rule the parsers below use.
                if (TimeOfDay && Date.Hour == 0 && Date.Minute == 0)
                    return new TimeSpan(1, 0, 0, 0);

                return new TimeSpan(Date.Hour, Date.Minute, 0);
            }

            try
            {
                // See if any special formats fit against string...
                string extraChars = theString.TrimStart("0123456789".ToCharArray());
                int digitCount = theString.Length - extraChars.Length;

                // Only the leading digit run is counted. The suffix is checked below, and anything
                // other than PM sends the string on to the general parse.
                if (digitCount == 3 || digitCount == 4 || digitCount == 12)
                {
                    // String contains three or four digits - the military time format - or if 12 digits
                    // we assume the time segment of a long date format, allow parsing like a long time...
                    bool parseMilitary = true;
                    int days = 0, hours = 0, minutes = 0;

                    switch (digitCount)
                    {
                        // hnn: "930" is 9:30.
                        case 3:
                            hours = int.Parse(theString.Substring(0, 1));
                            minutes = int.Parse(theString.Substring(1, digitCount - 1));
                            break;
                        case 4:
                            hours = int.Parse(theString.Substring(0, 2));
                            minutes = int.Parse(theString.Substring(2, digitCount - 2));
                            break;
                        // Legacy yyyymmddhhnn: only hh and nn, at positions 8 and 10, are read.
                        case 12:
                            hours = int.Parse(theString.Substring(8, 2));
                            minutes = int.Parse(theString.Substring(10, digitCount - 10));
                            break;
                    }

                    switch (extraChars.Trim().ToLower())
                    {
                        case "":
                            break;
                        case "p":
                        case "pm":
                        case "p.m.":
                            hours += 12;
                            break;
                        default:
                            parseMilitary = false;
                            break;
                    }

                    if (parseMilitary)
                    {
                        // Minutes over 59 carry into hours and hours over 23 carry into days.
                        // "0090" is 1:30 and "2530" is 1 day 1:30.
                        hours += minutes / 60;
                        minutes %= 60;
                        days += hours / 24;
                        hours %= 24;

                        // As a time of day the day count is dropped and midnight becomes a full
                        // day. "2400" and "0000" give 24:00, and "2530" gives 01:30.
                        if (TimeOfDay)
                        {
                            if (hours == 0 && minutes == 0)
                                return new TimeSpan(1, 0, 0, 0);

                            return new TimeSpan(hours, minutes, 0);
                        }
                        else
                        {
                            return new TimeSpan(days, hours, minutes, 0);
                        }
                    }
                }

                // Try parsing standard time formats...
                extraChars = theString.TrimStart("0123456789:/-,.\\ ".ToCharArray());
                // Spaces belong to this run, so in "11:30 pm" the suffix left over is "pm".
                digitCount = theString.Length - extraChars.Length;

                if (digitCount > 0)
                {
                    bool parseTime = true;
                    int days = 0, hours = 0, minutes = 0;

                    string[] timeParts = theString.Substring(0, digitCount).TrimEnd(' ').Split(":/-,.\\ ".ToCharArray());

                    switch (timeParts.Length)
                    {
                        // A single part is a count of minutes: "90" is 1:30.
                        case 1:
                            if (timeParts[0] == string.Empty)
                                timeParts[0] = "0";

                            minutes = int.Parse(timeParts[0]);
                            break;
                        case 2:
                            if (timeParts[0] == string.Empty)
                                timeParts[0] = "0";

                            if (timeParts[1] == string.Empty)
                                timeParts[1] = "0";

                            hours = int.Parse(timeParts[0]);
                            minutes = int.Parse(timeParts[1]);
                            break;
                        // Three parts are days, hours and minutes. More parts fall through to
                        // TimeSpan.TryParse.
                        case 3:
                            if (timeParts[0] == string.Empty)
                                timeParts[0] = "0";

                            if (timeParts[1] == string.Empty)
                                timeParts[1] = "0";

                            if (timeParts[2] == string.Empty)
                                timeParts[2] = "0";

                            days = int.Parse(timeParts[0]);
                            hours = int.Parse(timeParts[1]);
                            minutes = int.Parse(timeParts[2]);
                            break;
                        default:
                            parseTime = false;
                            break;
                    }

                    if (parseTime)
                    {
                        switch (extraChars.ToLower())
                        {
                            case "":
                                break;
                            case "p":
                            case "pm":
                            case "p.m.":
                            case " p":
                            case " pm":
                            case " p.m.":
                                // 12 PM stays 12, so "12:30 pm" is 12:30 and "1:30 pm" is 13:30.
                                if (hours != 12)
                                    hours += 12;
                                break;
                            default:
                                parseTime = false;
                                break;
                        }

                        if (parseTime)
                        {
                            hours += minutes / 60;
                            minutes %= 60;
                            days += hours / 24;
                            hours %= 24;

                            if (TimeOfDay)
                            {
                                if (hours == 0 && minutes == 0)
                                    return new TimeSpan(1, 0, 0, 0);

                                return new TimeSpan(hours, minutes, 0);
                            }
                            else
                            {
                                return new TimeSpan(days, hours, minutes, 0);
                            }
                        }

                        // Reached with any suffix other than PM, such as AM. Hour 12 becomes 0 and
                        // days are dropped, so "12:15 am" is 0:15 and "12:00 am" is zero rather
                        // than a full day.
                        if (hours == 12)
                            hours = 0;

                        return new TimeSpan(0, hours, minutes, 0);
                    }
                }

                // Last resort. When TryParse fails it leaves zero.
                TimeSpan parsedTime;
                TimeSpan.TryParse(theString, out parsedTime);
                return parsedTime;
            }
            catch
            {
                return new TimeSpan(); // Default time if parsing fails
            }
        }

        /// <summary>
        /// Makes a string sql safe for queries.
        /// </summary>
        /// <param name="theString">String containing characters to make safe.</param>
        /// <returns>A sql safe string.</returns>
        /// <remarks>
        /// This class converts the following characters for sql queries:<br />
        /// &nbsp; The apostrophe (') is replaced with two apostrophes ('').<br />
        /// &nbsp; A left brace ({) is replaced with two left braces ({{).<br />
        /// &nbsp; A right brace (}) is replaced with two right braces (}}).<br />
        /// &nbsp; A semicolon (;) is replaced with two semicolons (;;).<br />
        /// </remarks>
        public static string SqlSafe(this string theString)
        {
            // Whitespace-only input also returns an empty string.
            if (string.IsNullOrWhiteSpace(theString)) return "";

            // Each character is doubled, and no replacement creates a character that a later pair
            // matches. Doubled braces read as single braces if the text later goes through
            // string.Format.
            return theString.Replace(new[] { "'", "{", "}", ";" }, new[] { "''", "{{", "}}", ";;" });
        }
    }
}
