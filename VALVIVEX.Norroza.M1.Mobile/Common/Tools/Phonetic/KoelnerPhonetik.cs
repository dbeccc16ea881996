/*
 * Compares words by sound using the Cologne phonetics for German. GenerateEncodedString reduces a
 * word to a digit code in three passes: keep only letters, give each letter a digit from its
 * neighbours, then squeeze the digits; IsSimilar compares the two codes.
 */
using System;
using System.Text;

namespace VALVIVEX.Norroza.M1.Mobile.Common.Tools.Phonetic
{
    /// <summary>
    /// An implementation of the "Kölner Phonetik" (Cologne phonetics), a phonetic algorithm for German words.
    /// </summary>
    public static class KoelnerPhonetik
    {
        private static string GenerateEncodedString(string data)
        {
            // Null, empty or blank input yields an empty code, so IsSimilar treats two such inputs
            // as similar.
            if (string.IsNullOrWhiteSpace(data))
            {
                return string.Empty;
            }

            // only letters, upper case, umlauts as their base vowel, ß as S
            StringBuilder letters = new StringBuilder();
            foreach (char c in data.ToUpperInvariant())
            {
                switch (c)
                {
                    case 'Ä': letters.Append('A'); break;
                    case 'Ö': letters.Append('O'); break;
                    case 'Ü': letters.Append('U'); break;
                    case 'ß': letters.Append('S'); break;
                    default:
                        // Digits, spaces, hyphens and all other signs are dropped here, so words
                        // are coded as if written together.
                        if (c >= 'A' && c <= 'Z')
                            letters.Append(c);
                        break;
                }
            }

            // code of each letter, depending on its neighbours
            StringBuilder codes = new StringBuilder();
            for (int i = 0; i < letters.Length; i++)
            {
                char x = letters[i];
                // prev and next look at the neighbouring letters, not at codes, and are '\0' at
                // either end, which none of the test strings contains.
                char prev = i > 0 ? letters[i - 1] : '\0';
                char next = i < letters.Length - 1 ? letters[i + 1] : '\0';
                switch (x)
                {
                    case 'A': case 'E': case 'I': case 'J': case 'O': case 'U': case 'Y':
                        codes.Append('0');
                        break;
                    case 'H':
                        // H adds no digit, so the digits around it end up next to each other.
                        break;
                    case 'B':
                        codes.Append('1');
                        break;
                    case 'P':
                        codes.Append(next == 'H' ? '3' : '1');
                        break;
                    case 'D': case 'T':
                        codes.Append("CSZ".IndexOf(next) >= 0 && next != '\0' ? '8' : '2');
                        break;
                    case 'F': case 'V': case 'W':
                        codes.Append('3');
                        break;
                    case 'G': case 'K': case 'Q':
                        codes.Append('4');
                        break;
                    case 'C':
                        // Example: CLUB gives 4 for the leading C because L follows, while CENT
                        // gives 8.
                        if (i == 0)
                            codes.Append("AHKLOQRUX".IndexOf(next) >= 0 && next != '\0' ? '4' : '8');
                        else if ("SZ".IndexOf(prev) >= 0)
                            codes.Append('8');
                        else
                            codes.Append("AHKOQUX".IndexOf(next) >= 0 && next != '\0' ? '4' : '8');
                        break;
                    case 'X':
                        // Two digits are added here, so the code can be longer than the word.
                        codes.Append("CKQ".IndexOf(prev) >= 0 && prev != '\0' ? "8" : "48");
                        break;
                    case 'L':
                        codes.Append('5');
                        break;
                    case 'M': case 'N':
                        codes.Append('6');
                        break;
                    case 'R':
                        codes.Append('7');
                        break;
                    case 'S': case 'Z':
                        codes.Append('8');
                        break;
                }
            }

            // collapse repeated codes, then drop the "0" codes except at the beginning
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < codes.Length; i++)
            {
                // Compares with the previous raw digit, so a dropped 0 still separates equal
                // digits: codes 505 become 55.
                if (i > 0 && codes[i] == codes[i - 1])
                    continue;
                if (codes[i] == '0' && i > 0)
                    continue;
                // Example: Keller gives codes 405507, which squeeze to 457.
                result.Append(codes[i]);
            }
            return result.ToString();
        }

        /// <summary>
        /// Determines if two strings sound similar, i.e. have the same code of the "Kölner Phonetik".
        /// </summary>
        /// <param name="first">First string.</param>
        /// <param name="second">Second string.</param>
        /// <returns>true if both strings have the same code.</returns>
        public static bool IsSimilar(String first, String second)
        {
            // Both words are coded separately and the codes must match exactly; for example Keller
            // and Kehler both become 457, since the H adds nothing.
            return GenerateEncodedString(first) == GenerateEncodedString(second);
        }
    }
}
