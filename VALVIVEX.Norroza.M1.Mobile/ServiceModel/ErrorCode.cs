namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Enumerates the various error codes.
    /// </summary>
    
    public enum ErrorCode
    {
        /// <summary>
        /// HTTP: 200, OK
        /// Most frequent answer of the COM+ service
        /// </summary>

        E200_OK = 200,

        /// <summary>
        /// HTTP: 201, Created
        /// </summary>
        
        E201_Created = 201,

        /// <summary>
        /// HTTP: 204, No Content
        /// </summary>

        E204_No_Content = 204,

        /// <summary>
        /// HTTP: 400, Bad Request, bad input data, unknown or unexpected API request
        /// </summary>

        E400_Bad_Request = 400,

        /// <summary>
        /// HTTP: 401, Unauthorized, login validation failed
        /// </summary>

        E401_Unauthorized = 401,

        /// <summary>
        /// HTTP: 403, Forbidden, quota reached, requested item lacks authorization, etc.
        /// </summary>

        E403_Forbidden = 403,

        /// <summary>
        /// HTTP: 404, Not Found, requested item was not found in our database
        /// </summary>

        E404_Not_Found = 404,

        /// <summary>
        /// HTTP: 408, Request Timeout, server timeout during service call
        /// </summary>
        
        E408_Request_Timeout = 408,

        /// <summary>
        /// HTTP: 418, I'm a teapot, another SMALL easter egg
        /// </summary>

        E418_Im_a_teapot = 418,

        /// <summary>
        /// HTTP: 422, Unprocessable Entry, fault in the server logic,
        /// automatic IIS/Apache authorization entries, content error,
        /// SPECIAL HANDLING / EXCEPTIONS ON THE CLIENT-SIDE REST-COMMUNICATION!!!
        /// </summary>
        
        E422_Unprocessable = 422,

        /// <summary>
        /// HTTP: 500, Server Error
        /// </summary>

        E500_Internal_Server_Error = 500,

        /// <summary>
        /// HTTP: 501, Not Implemented, typically an assembly-DLL referenced
        /// within NorrozaStatisticWebService.dll couldn't be found or loaded
        /// onto the current server.
        /// </summary>
        
        E501_Not_Implemented = 501,

        /// <summary>
        /// HTTP: 508, File size limit reached, normally transmited case-data
        /// larger than 10M (!!!) causes this error which we report to the
        /// operators HARD.
        /// </summary>

        E508_Loop_detected = 508,
    }
}
