namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations.Code
{
    /// <summary>
    /// The execution modes of a request (JSON "Execmode").
    /// </summary>
    public static class HttpRequestMethod
    {
        /// <summary>
        /// Values sent in the Execmode field. GET and SET are the same strings as the EXECMODE
        /// constants on M1Request.
        /// </summary>
        public const string GET = "GET";
        public const string SET = "SET";
        public const string DEL = "DEL";
    }
}
