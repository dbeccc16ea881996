namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Enumerates the various ways of client/server time conversion.
    /// This mode applies to all outgoing DateTimes (sent FROM THE CLIENT to the
    /// server).
    /// </summary>

    public enum DateTimeHandling
    {
        /// <summary>
        /// Keep local time (same effect as setting the server's time zone to
        /// am empty string)
        /// </summary>

        Local,

        /// <summary>
        /// Convert to server time if time zone is available
        /// </summary>

        Server,

        /// <summary>
        /// Indefinite -> Server
        /// </summary>

        UnspezifiedServerTime,
    }
}
