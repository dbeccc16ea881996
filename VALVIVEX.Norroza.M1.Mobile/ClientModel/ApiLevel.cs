namespace VALVIVEX.Norroza.M1.Mobile.ClientModel
{
    /// <summary>
    /// The levels (generations) of the mobile APIs.
    /// </summary>
    public enum ApiLevel
    {
        /// <summary>
        /// Numbering starts at 1; Changelog attributes pass these numbers as plain ints.
        /// </summary>
        L1 = 1,
        L2 = 2,
        L3 = 3,
        L4 = 4,
        L5 = 5
    }
}
