/*
 * Adds two helpers to Enum values: a bitwise flag test on their Int32 conversions, and the text of
 * a member's Description attribute, with the member name as fallback.
 */
using System;
using System.ComponentModel;

namespace ZendeLia
{
    public static class EnumEx
    {
#region Methods

        public static bool ContainsFlag(this Enum theEnum, object Value)
        {
            var enumValue = Convert.ToInt32(theEnum);
            var inputValue = Convert.ToInt32(Value);
            // A zero Value always passes, since any value ANDed with 0 is 0.
            return (enumValue & inputValue) == inputValue;
        }

        public static string GetDescription(this Enum value)
        {
            var attributes = (DescriptionAttribute[]) value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            return value.ToString();
        }
#endregion
    }
}
