using System;

namespace ZendeLia
{
    static class HelperFunctions
    {
        /// <summary>
        /// Writes a non-negative number in base 36 (digits 0-9 then A-Z).
        /// </summary>
        public static string ToBase36String(int Value)
        {
            const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string s = "";
            do
            {
                s = digits[Value % 36] + s;
                Value /= 36;
            } while (Value > 0);
            return s;
        }
    }
}
