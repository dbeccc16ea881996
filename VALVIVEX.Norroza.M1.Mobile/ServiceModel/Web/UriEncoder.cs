using System;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel.Web
{
    /// <summary>
    /// Encoding of values for URIs.
    /// </summary>
    public static class UriEncoder
    {
        /// <summary>
        /// Percent-encodes a value for use in a URI (e.g. a query parameter).
        /// </summary>
        public static string UriEncode(string value)
        {
            // Null and empty both give an empty string. Other values are percent-encoded, e.g. "a
            // b" becomes "a%20b".
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return Uri.EscapeDataString(value);
        }
    }
}
