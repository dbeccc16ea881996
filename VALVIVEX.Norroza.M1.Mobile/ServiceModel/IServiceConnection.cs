using System;
using Newtonsoft.Json.Linq;


namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public interface IServiceConnection
    {
        /// <summary>
        /// Together with OutgoingDateTimeHandling, this decides how DateTimes sent to the server
        /// are converted.
        /// </summary>
        TimeZoneInfo ServerTimeZone { get; set; }
        DateTimeHandling OutgoingDateTimeHandling { get; set; }
        string ConnectionString { get; set; }

        /// <summary>
        /// Open a new (C,O?)M+ session to the server
        /// </summary>

        void OpenSession();

        /// <summary>
        /// Release all open (C,O?)M+ sessions at server.
        /// </summary>

        void ResetSession();

        /// <summary>
        /// Sends the raw request text and returns the reply as parsed JSON.
        /// </summary>
        JObject SendCommand(string data);
    }
}
