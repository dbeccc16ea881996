namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Result information of a service call (mirrors the envelope ErrorCode/IsFaulted, Error, DATA, DataType).
    /// </summary>
    public class ResponseInfo
    {
        /// <summary>
        /// The error code of the call (HTTP like, 2xx is success).
        /// </summary>
        public ErrorCode ErrorCode { get; set; }

        /// <summary>
        /// The error texts of the call.
        /// </summary>
        public ErrorInfo Error { get; set; }

        /// <summary>
        /// The payload (DATA) as JSON text.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// The type of the payload.
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// True if the call failed, i.e. the error code is not 2xx.
        /// </summary>
        public bool Failed
        {
            // Only 200 to 299 count as success: 204 is not failed, while 199 and 304 are.
            get { return (int)this.ErrorCode < 200 || (int)this.ErrorCode >= 300; }
        }
    }//end ResponseInfo
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
