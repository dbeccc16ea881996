using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using System.Collections.Generic;


namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Base of both IDataService and IStatisticService, so each service reports its own ApiInfo and
    /// can be checked against the server's before other calls. Equal is the zero value of
    /// ApiCompareResult, so an uninitialized result reads as Equal.
    /// </summary>
    public interface IMobileApi
    {
        /// <summary>
        /// Get API-information about this implementation.
        /// </summary>

        ApiInfo GetApiInfo();

        /// <summary>
        /// Compares our API with the one of a given server API's (there may
        /// be different API's for restricted functionality, e.g. one for the
        /// standard XD's and another one for local/global puerto).
        /// Difference in the API's doesn't explicitly mean that item there may
        /// be another client implementation wich is able to talk with the host.
        /// Client/Server APIs only need to have a common generation in order
        /// to communicate with each other.
        /// </summary>

        ApiCompareResult CompareServerApi(ApiInfo serverApi);

        /// <summary>
        /// Does the same as CompareServerApi, but for multiple server API's
        /// (choosing the one which is matching with our API, or at least the Generation
        /// ...)
        /// </summary>

        ApiCompareResult CompareServerApi(
            IEnumerable<ApiInfo> serverApis);

        /// <summary>
        /// Parameters for querying/preparing the server.
        /// </summary>

        ServiceParameterCollection Parameter { get; }
    }
}
