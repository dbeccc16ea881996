using VALVIVEX.Norroza.M1.Mobile.Common.Tools.Phonetic;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Core
{
    /// <summary>
    /// Soundex: the difference (1..4) of two names' codes, one case a branch.
    /// </summary>
    public class SoundexTests
    {
        [Theory]
        [InlineData("Robert", "Rupert", 4)]   // same code R163
        [InlineData("Bender", "Pender", 3)]   // B536 / P536: last three digits found
        [InlineData("Tanner", "Barr", 2)]     // T560 / B600: last two digits found
        [InlineData("Smith", "Schmidt", 3)]   // S530 / S253: middle two digits found, same first letter
        [InlineData("Robert", "Smith", 1)]    // R163 / S530: single digits only
        public void Difference(string first, string second, int expected)
        {
            Assert.Equal(expected, Soundex.Difference(first, second));
        }
    }

    /// <summary>
    /// PhoneticCompare: similar names by Soundex (difference 3 or 4) or by the Kölner Phonetik.
    /// </summary>
    public class PhoneticCompareTests
    {
        /// <summary>
        /// The Soundex rows reuse pairs from Difference: 3 counts as similar, 2 does not.
        /// </summary>
        [Theory]
        [InlineData("Smith", "Schmidt", PhoneticAlgorithm.Soundex, true)]
        [InlineData("Tanner", "Barr", PhoneticAlgorithm.Soundex, false)]
        [InlineData("Özdemir", "Oezdemir", PhoneticAlgorithm.KoelnerPhonetik, true)]   // umlaut at the start, vowels: 08267
        [InlineData("Christoph", "Kristof", PhoneticAlgorithm.KoelnerPhonetik, true)]  // initial C before H, PH: 47823
        [InlineData("Schmidt", "Smidt", PhoneticAlgorithm.KoelnerPhonetik, true)]      // C after S, H, DT: 862
        [InlineData("Meier", "Müller", PhoneticAlgorithm.KoelnerPhonetik, false)]      // 67 / 657
        public void AreSimilar(string first, string second, PhoneticAlgorithm algorithm, bool expected)
        {
            // Kölner codes must be equal. 67 and 657 share a start and still differ.
            Assert.Equal(expected, PhoneticCompare.AreSimilar(first, second, algorithm));
        }
    }
}
