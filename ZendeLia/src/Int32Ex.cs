/*
 * Integer helpers: a flag test, clamping to a range, and converting a day number to a DateTime.
 */
using System;

namespace ZendeLia
{
    public static class Int32Ex
    {
        public static bool ContainsFlag(this Int32 value, object enu)
        {
            var test = Convert.ToInt32(enu);
            return (value & test) == test;
        }

        public static DateTime ToDateTime(this int intJulian)
        {
            // The input is clamped first, then offset so that 1721426 maps to the default DateTime
            // and 1721427 to one day later.
            return new DateTime().AddDays(ValidateRange(intJulian, 1721426, 5373484) - 1721426);
        }

        public static int ValidateRange(this int value, int low, int high)
        {
            if (value < low) return low;
            if (value > high) return high;
            return value;
        }
    }
}
