namespace VALVIVEX.Norroza.M1.Mobile.Common.Tools.Phonetic
{
    /// <summary>
    /// The enumeration specifies all available phonetic algorithms.
    /// </summary>
    public enum PhoneticAlgorithm
    {
        /// <summary>
        /// The <a href="http://en.wikipedia.org/wiki/Soundex" target="_blank">Soundex</a> algorithm for phonetic transformations.
        /// </summary>
        Soundex = 0,
        /// <summary>
        /// The <a href="http://en.wikipedia.org/wiki/Koelner_kodierung" target="_blank">K&#246;lner Kodierung</a> algorithm for phonetic transformations.
        /// </summary>
        KoelnerPhonetik = 1
    }
}
