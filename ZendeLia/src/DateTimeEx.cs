using System;

namespace ZendeLia
{
    /// <summary>
    /// Hourly convention: a time with non-zero milliseconds marks the end of an hourly period.
    /// Midnight carrying milliseconds stands for hour 24 of the previous day.
    /// </summary>
    public static class DateTimeEx
    {
        /// <summary>
        ///     Returns the first day of the given date time's month.
        /// </summary>
        public static DateTime FirstOfMonth(this DateTime dt)
        {
            // The time of day is dropped.
            if (dt.Equals(default(DateTime))) return dt;
            return new DateTime(dt.Year, dt.Month, 1);
        }

        // Supply a 2-digit year if you can be certain that it won't be adjusted incorrectly
        public static int IncludeCentury(this int Year)
        {
            // Two-digit years go into the current century unless that lands more than 50 years
            // ahead. With a current year of 2010, 75 gives 1975 and 55 gives 2055. Other values
            // are returned unchanged.
            if (Year >= 0 && Year < 100)
            {
                var dtNow = DateTime.Today;
                Year = Year + ((dtNow.Year / 100) * 100);
                if (Year > dtNow.Year + 50) Year = Year - 100;
            }
            return Year;
        }

        /// <summary>
        ///     Returns the last day of the given date time's month.
        /// </summary>
        public static DateTime LastOfMonth(this DateTime dt)
        {
            var FirstOfMonth = default(DateTime);

            if (dt.Equals(FirstOfMonth)) return dt;

            FirstOfMonth = new DateTime(dt.Year, dt.Month, 1);
            // AddMonths rolls December into January of the next year, so subtracting a day always
            // lands on the month's last day, including the 29th of a leap February.
            FirstOfMonth = FirstOfMonth.AddMonths(1);

            return FirstOfMonth.AddDays(-1);
        }

        /// <summary>
        ///     Returns number of days in the month for the given date.
        /// </summary>
        public static int LengthOfMonth(this DateTime dt)
        {
            // A default date yields 0 rather than 31.
            if (dt.Equals(default(DateTime))) return 0;

            return DateTime.DaysInMonth(dt.Year, dt.Month);
        }

        /// <summary>
        ///     Returns the first day of the given date time's year.
        /// </summary>
        public static DateTime FirstOfYear(this DateTime dt)
        {
            return new DateTime(dt.Year, 1, 1);
        }

        /// <summary>
        ///     Returns the last day of the given date time's year.
        /// </summary>
        public static DateTime LastOfYear(this DateTime dt)
        {
            return new DateTime(dt.Year, 12, 31);
        }

        /// <summary>
        ///     Convenient method to set time for a date
        /// </summary>
        public static DateTime FromDateTime(this DateTime theDate, int Hour, int Minute, int Second)
        {
            return theDate.FromDateTime(Hour, Minute, Second, 0);
        }

        /// <summary>
        ///     Convenient method to set time for a date
        /// </summary>
        public static DateTime FromDateTime(this DateTime theDate, int Hour, int Minute, int Second, int Millisecond)
        {
            // Only the date part of theDate is kept. An out-of-range time part throws
            // ArgumentOutOfRangeException.
            return new DateTime(theDate.Year, theDate.Month, theDate.Day, Hour, Minute, Second, Millisecond);
        }

        /// <summary>
        ///     Returns TRUE if the two dates are in the same month and year.
        /// </summary>
        public static bool IsSameMonth(this DateTime theDate, DateTime CompareDate)
        {
            return theDate.Year == CompareDate.Year && theDate.Month == CompareDate.Month;
        }

        /// <summary>
        ///     Returns TRUE if the two dates are the same day, month, and year.
        /// </summary>
        public static bool IsSameDay(this DateTime theDate, DateTime CompareDate)
        {
            return theDate.Year == CompareDate.Year && theDate.Month == CompareDate.Month && theDate.Day == CompareDate.Day;
        }

        /// <summary>
        ///     Returns TRUE if the two dates are the same day, month, year, and hour.
        /// </summary>
        public static bool IsSameHour(this DateTime theDate, DateTime CompareDate)
        {
            return theDate.Year == CompareDate.Year && theDate.Month == CompareDate.Month && theDate.Day == CompareDate.Day && theDate.Hour == CompareDate.Hour;
        }

        /// <summary>
        ///     Returns TRUE if the two dates are the same day, month, year, hour, and minute.
        /// </summary>
        public static bool IsSameMinute(this DateTime theDate, DateTime CompareDate)
        {
            return theDate.Year == CompareDate.Year && theDate.Month == CompareDate.Month && theDate.Day == CompareDate.Day && theDate.Hour == CompareDate.Hour && theDate.Minute == CompareDate.Minute;
        }

        /// <summary>
        ///     Returns TRUE if the two dates are the same day, month, year, hour, minute, and second.
        /// </summary>
        public static bool IsSameSecond(this DateTime theDate, DateTime CompareDate)
        {
            return theDate.Year == CompareDate.Year && theDate.Month == CompareDate.Month && theDate.Day == CompareDate.Day && theDate.Hour == CompareDate.Hour && theDate.Minute == CompareDate.Minute && theDate.Second == CompareDate.Second;
        }

        public static int ToJulian(this DateTime dt)
        {
            if (dt == default(DateTime)) return 0;
            // Counts days from 0001-01-01 and adds 1721426, so 0001-01-02 gives 1721427. The time
            // of day is ignored. Int32Ex.ToDateTime reverses this.
            return (dt - default(DateTime)).Days + 1721426;
        }

        public static string ToYYYYMMDDHHMM(this DateTime dt)
        {
            if (dt == default(DateTime)) return null;

            // Midnight with milliseconds is written as 2400 of the previous day.
            if (dt.Hour == 0 && dt.Minute == 0 && dt.Millisecond != 0)
            {
                dt = dt.AddDays(-1);
                return dt.ToString("yyyyMMdd2400");
            }

            return dt.ToString(dt.Millisecond != 0 ? "yyyyMMddHHmm" : "yyyyMMdd0000");
        }

        /// <summary>
        ///     It is critically important to know and account for what "Hourly" data is when
        ///     asking the historians for Hourly data and when asking for a day's worth of data.
        /// </summary>
        public static DateTime DateHourly(this DateTime dt)
        {
            if (dt == default(DateTime)) return dt;

            // Midnight with milliseconds is the 24:00 reading of the day before, so it belongs to
            // that date.
            if (dt.Hour == 0 && dt.Minute == 0 && dt.Millisecond != 0)
            {
                return dt.Date.AddDays(-1);
            }

            return dt.Date;
        }

        /// <summary>
        ///     It is critically important to know and account for what "Hourly" data is when
        ///     asking the historians for Hourly data and when asking for a day's worth of data.
        /// </summary>
        public static DateTime ToDateTimeHourly(this DateTime dt)
        {
            if (dt == default(DateTime)) return dt;

            // A value already carrying 1 ms is returned as is, including its seconds.
            if (dt.Millisecond == 1) return dt;

            // Seconds are dropped and milliseconds set to 1, so 13:45:30 becomes 13:45:00.001.
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0, 1);
        }

        /// <summary>
        ///     It is critically important to know and account for what "Hourly" data is when
        ///     asking the historians for Hourly data and when asking for a day's worth of data.
        ///     mostly, this is used for results with aggregations
        /// </summary>
        public static string ToStringHourly(this DateTime dt)
        {
            if (dt == default(DateTime)) return string.Empty;

            if (dt.Hour == 0 && dt.Minute == 0 && dt.Millisecond != 0)
            {
                dt = dt.AddDays(-1);
                return dt.ToString(StaticMembers.dateFormat) + " " + TimeSpanEx.ToString(new TimeSpan(1, 0, 0, 0), null, true);
            }

            // The time is appended only when milliseconds are set. A plain date gets no time
            // suffix.
            return dt.ToString(StaticMembers.dateFormat) + (dt.Millisecond != 0 ? " " + TimeSpanEx.ToString(new TimeSpan(dt.Hour, dt.Minute, 0), null, true) : null);
        }

        /// <summary>
        ///     It is critically important to know and account for what "Hourly" data is when
        ///     asking the historians for Hourly data and when asking for a day's worth of data.
        ///     mostly, this is used for custom logic code
        /// </summary>
        public static string ToStringForceHourly(this DateTime dt)
        {
            if (dt == default(DateTime)) return string.Empty;

            // Forces milliseconds to exactly 1: 500 ms shifts by -499 and 0 ms by +1, with seconds
            // unchanged. A plain midnight therefore prints as 24:00 of the previous day.
            dt = dt.AddMilliseconds(1 - dt.Millisecond);
            return dt.ToStringHourly();
        }

        /// <summary>
        ///     It is critically important to know and account for what "Hourly" data is when
        ///     asking the historians for Hourly data and when asking for a day's worth of data.
        /// </summary>
        public static TimeSpan TimeOfDayHourly(this DateTime dt)
        {
            if (dt == default(DateTime)) return TimeSpan.Zero;

            if (dt.Hour == 0 && dt.Minute == 0 && dt.Millisecond != 0)
            {
                // The 24:00 period end is one day plus 1 ms.
                return new TimeSpan(1, 0, 0, 0, 1);
            }
            else if (dt.Hour == 0 && dt.Minute == 0 && dt.Millisecond == 0)
            {
                return TimeSpan.Zero;
            }

            return dt.ToDateTimeHourly().TimeOfDay;
        }

        /// <summary>
        ///     Rounds down to the nearest time multiple
        /// </summary>
        public static DateTime RoundDownToMinute(this DateTime dt, int Minute)
        {
            // Integer division truncates, so with Minute 15 a time at :47 becomes :45. Seconds and
            // milliseconds are cleared, and Minute 0 throws DivideByZeroException.
            var roundedMinute = dt.Minute / Minute * Minute;
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, roundedMinute, 0, 0);
        }

        /// <summary>
        ///     returns the first occurance of the dow after this date
        /// </summary>
        public static DateTime NextDayOfWeek(this DateTime dt, DayOfWeek dow)
        {
            // Starts from the next day, so asking for the same weekday gives a week later. From
            // Monday, asking for Monday gives Tuesday plus (1-2+7)%7 = 6 days.
            var d = dt.AddDays(1);
            var days = (dow - d.DayOfWeek + 7) % 7;

            return d.AddDays(days);
        }

        /// <summary>
        ///     returns the last occurance of the dow before this date
        /// </summary>
        public static DateTime PreviousDayOfWeek(this DateTime dt, DayOfWeek dow)
        {
            var d = dt.AddDays(-1);
            // The C# remainder keeps the dividend's sign, so the step is 0 to -6. From Wednesday,
            // asking for Monday gives Tuesday and (1-2-7)%7 = -1 days.
            var days = (dow - d.DayOfWeek - 7) % 7;

            return d.AddDays(days);
        }
    }
}
