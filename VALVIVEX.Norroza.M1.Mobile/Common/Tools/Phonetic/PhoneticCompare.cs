using System;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Tools.Phonetic
{
    /// <summary>
    /// Determines if two Strings sound similar.
    /// </summary>
    public static class PhoneticCompare
    {
        /// <summary>
        /// Determines if two Strings sound similar.
        /// </summary>
        /// <param name="str1">first string.</param>
        /// <param name="str2">second string.</param>
        /// <param name="algorithm">which algorithm should be used</param>
        /// <returns></returns>
        public static bool AreSimilar(String str1, String str2, PhoneticAlgorithm algorithm)
        {
            // Any algorithm other than KoelnerPhonetik falls through to Soundex, where a
            // difference of 3 or 4 counts as similar and 1 or 2 does not.
            if (algorithm==PhoneticAlgorithm.KoelnerPhonetik)
                return KoelnerPhonetik.IsSimilar(str1, str2);
            else
                if (Soundex.Difference(str1, str2) == 4 || Soundex.Difference(str1,str2)==3)
                    return true;
                else
                    return false;
        }
    }
}
