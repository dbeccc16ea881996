namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Error texts of a service call.
    /// </summary>
    public class ErrorInfo
    {
        /// <summary>
        /// The numeric error code.
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// The short name of the error code.
        /// </summary>
        public string ErrorName { get; set; }

        /// <summary>
        /// Message for logging and support.
        /// </summary>
        public string InternalMessage { get; set; }

        /// <summary>
        /// Message to show to the user.
        /// </summary>
        public string UserMessage { get; set; }
    }//end ErrorInfo
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
