using System;
using System.Text;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Tools.Phonetic
{
    /// <summary>
    /// An implementation of the Soundex phonetic notation algorithm.
    /// </summary>
    /// <seealso cref="http://support.microsoft.com/kb/311524/en-us">Soundex Coding</seealso>
    public static class Soundex
    {

        /// <summary>
        /// Always returns four uppercase characters: the first character of data, then up to three
        /// group digits, padded with '0'. Example: "Robert" gives R163.
        /// </summary>
        private static string GenerateEncodedString(string data)
        {
            /// <summary>
            /// Method used to generate a Soundex Equivalent Representation of data.
            /// </summary>
            StringBuilder result = new System.Text.StringBuilder();
            if (!string.IsNullOrWhiteSpace(data))
            {
                String prevgroup = "";
                String group = "";
                String x = "";


                // The first character is kept as given rather than coded, so "Bob" (B100) and
                // "Pob" (P100) differ in their first position.
                result.Append(data.Substring(0, 1));

                for (Int32 i = 1; i < data.Length; i++)
                {
                    x = data.Substring(i, 1).ToLower();
                    group = "";
                    if ("bfpv".IndexOf(x) > -1)
                        group = "1";
                    else if ("cgjkqsxz".IndexOf(x) > -1)
                        group = "2";
                    else if ("dt".IndexOf(x) > -1)
                        group = "3";
                    else if (x == "l")
                        group = "4";
                    else if ("mn".IndexOf(x) > -1)
                        group = "5";
                    else if (x == "r")
                        group = "6";

                    // Uncoded letters such as vowels give an empty group, which appends nothing.
                    if (group != prevgroup)
                        result.Append(group);
                    // Stops once the first character and three digits are present.
                    if (result.Length == 4)
                        break;
                    // Only coded letters update prevgroup, so a vowel between two letters of one
                    // group does not split them and they are written once.
                    if (group != "")
                        prevgroup = group;
                }
            }

            // Null, empty or whitespace input yields "0000"; short names are padded, e.g. "Lee"
            // gives L000.
            if (result.Length < 4)
                result.Append(new String('0', 4 - result.Length));

            return result.ToString().ToUpper();
        }

        /// <summary>
        /// Determines the difference between phonetic equivalents of two strings. 
        /// </summary>
        /// <param name="first">First string to compare against second.</param>
        /// <param name="second">Second string to compare against first.</param>
        /// <returns>4 if exact match, less than 4 if close match, 0 if no match</returns>
        public static int Difference(String first, String second)
        {
            // Both codes are always four characters long, so every Substring below stays in range.
            Int32 result = 0;

            String s1 = GenerateEncodedString(first);
            String s2 = GenerateEncodedString(second);

            /// <summary>
            /// If both generate exactly the same soundex equivalents, its an exact match.
            /// </summary>
            if (s1 == s2)
            {
                result = 4;
            }
            else
            {
                /// <summary>
                /// If the second half of the first string ends up in the first half of the second string, its close match
                /// </summary>

                /// <summary>
                /// Remove the first letter of the string and grab the next three letters.
                /// </summary>
                String left = s1.Substring(1, 3);

                /// <summary>
                /// If the latter portion is found in the initial 4 characters of second string, its a close match
                /// </summary>
                if (s2.IndexOf(left) > -1)
                {
                    // The padding digits take part in the matching too: L000 against R000 finds
                    // "000" and scores 3.
                    result = 3;
                }
                else
                {
                    /// <summary>
                    /// Remove the first two letters of the string and grab the next two letters.
                    /// </summary>
                    String right = s1.Substring(2, 2);

                    /// <summary>
                    /// If the latter portion is found in the initial 4 characters of second string, its a close match
                    /// </summary>
                    if (s2.IndexOf(right) > -1)
                    {
                        result = 2;
                    }
                    else
                    {
                        /// <summary>
                        /// Remove the first letter of the string and grab the next two letters.
                        /// </summary>
                        String left2 = s1.Substring(1, 2);

                        /// <summary>
                        /// If the latter portion is found in the initial 4 characters of second string, its a close match
                        /// </summary>
                        if (s2.IndexOf(left2) > -1)
                        {
                            result = 2;
                        }
                        else
                        {
                            /// <summary>
                            /// If none of the parts above match, find out how close they are by comparing the position of the final characters.
                            /// </summary>

                            String first2 = s1.Substring(1, 1);
                            // Each of the three digits counts once if it occurs anywhere in s2,
                            // including its first position.
                            if (s2.IndexOf(first2) > -1)
                            {
                                result++;
                            }

                            String mid2 = s1.Substring(2, 1);
                            if (s2.IndexOf(mid2) > -1)
                            {
                                result++;
                            }

                            String last2 = s1.Substring(3, 1);
                            if (s2.IndexOf(last2) > -1)
                            {
                                result++;
                            }
                        }
                    }
                }

                /// <summary>
                /// If the first soundex equivalent letter is the same, its a close match.
                /// </summary>
                if (s1.Substring(0, 1) == s2.Substring(0, 1))
                {
                    // A matching first character adds one on top of any partial score.
                    result++;
                }
            }

            // A score of 0 is reported as 1, so the returned value is always between 1 and 4.
            return result == 0 ? 1 : result;
        }
    }
}
