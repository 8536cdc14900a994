/*
 * Case-insensitive check for "True": null and any other text give false, and "TRUE" gives true.
 */
using System;

namespace NetduinoHappyHour.Util
{
    public class BooleanHelper
    {
        public static bool Parse(string Value)
        {
            if (Value == null)
            {
                return false;
            }
            return Boolean.TrueString.ToUpper().Equals(Value.ToUpper());
        }
    }
}
