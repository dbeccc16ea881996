namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Result of the comparison of two APIs for REST/COM-communication.
    /// Both APIs probably run on the same system, but have different local
    /// developer versions or are generated for different environments (CO,
    /// Dev1, BB, XYZ, ..).
    /// </summary>

    public enum ApiCompareResult
    {
        /// <summary>
        /// Both APIs are equal
        /// </summary>

        Equal = 0,

        /// <summary>
        /// APIs aren't equal, but the client API seems to be too new to ignore,
        /// too old to work on the server-side.
        /// </summary>

        DifferentApis = 1,

        /// <summary>
        /// The client API is beyond the managed range (too old for the server)
        /// </summary>

        ClientIsNever = 2,

        /// <summary>
        /// The client API is too old for the server
        /// </summary>

        ClientIsOlder = 3,
    }
}
