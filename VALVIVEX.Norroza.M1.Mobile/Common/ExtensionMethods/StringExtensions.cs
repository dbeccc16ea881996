/*
 * Adds a string extension that upper-cases only the first character using the current culture, and
 * returns null or empty input unchanged.
 */
using System;

namespace VALVIVEX.Norroza.M1.Mobile.Common.ExtensionMethods
{
    public static class StringExtensions
    {
        public static string ToUpperFirst(this string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                return s[0].ToString().ToUpper() + s.Substring(1);
            }
            return s;
        }
    }
}
