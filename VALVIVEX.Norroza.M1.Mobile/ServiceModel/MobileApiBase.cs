using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations;
using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Base of the client API implementations: knows its own API (name and level),
    /// compares it with the server's APIs and creates the JSON requests from the
    /// method attributes (RequestMethod, RequestParameter) of the derived class.
    /// </summary>

    public abstract class MobileApiBase : IMobileApi
    {
        private readonly ApiInfo apiInfo;
        private readonly ServiceParameterCollection parameter = new ServiceParameterCollection();

        protected MobileApiBase()
            : this(null)
        {
        }

        protected MobileApiBase(ApiInfo api)
        {
            // A null api is replaced by a default ApiInfo, so apiInfo is never null. The compare
            // methods read its Name and Level without checks.
            this.apiInfo = api ?? new ApiInfo();
        }

        /// <summary>
        /// Get API-information about this implementation.
        /// </summary>

        public ApiInfo GetApiInfo()
        {
            return this.apiInfo;
        }

        /// <summary>
        /// Compares our API with the given server API: Equal for the same name and level,
        /// ClientIsOlder/ClientIsNever (newer) for the same name with a lower/higher level of
        /// the client, DifferentApis if the names don't match.
        /// </summary>

        public ApiCompareResult CompareServerApi(ApiInfo serverApi)
        {
            // Names are compared ordinal and case-insensitive. A null server API counts as a
            // different API.
            if (serverApi == null ||
                string.Compare(serverApi.Name, this.apiInfo.Name, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return ApiCompareResult.DifferentApis;
            }
            if (this.apiInfo.Level < serverApi.Level)
            {
                return ApiCompareResult.ClientIsOlder;
            }
            if (this.apiInfo.Level > serverApi.Level)
            {
                return ApiCompareResult.ClientIsNever;
            }
            return ApiCompareResult.Equal;
        }

        /// <summary>
        /// Compares our API with the server API of the same name.
        /// </summary>

        public ApiCompareResult CompareServerApi(IEnumerable<ApiInfo> serverApis)
        {
            if (serverApis == null)
            {
                return ApiCompareResult.DifferentApis;
            }
            // Null entries are skipped and the first name match wins. With no match, null is
            // passed on, which yields DifferentApis.
            var serverApi = serverApis.FirstOrDefault(x => x != null &&
                string.Compare(x.Name, this.apiInfo.Name, StringComparison.OrdinalIgnoreCase) == 0);
            return CompareServerApi(serverApi);
        }

        /// <summary>
        /// Parameters for querying/preparing the server.
        /// </summary>

        public ServiceParameterCollection Parameter
        {
            get { return this.parameter; }
        }

        /// <summary>
        /// Creates the JSON request of a web method from its attributes: Execmode and Method
        /// from [RequestMethod], one (empty) parameter for each [RequestParameter].
        /// The parameter types choose between overloads; without types the method is found by name.
        /// </summary>

        protected JsonRequest CreateJsonRequestFromMethodAttributes(string methodName, params Type[] parameterTypes)
        {
            MethodInfo method;
            // GetMethods returns methods in no guaranteed order. If several overloads carry
            // RequestMethod, pass parameterTypes to pick one reliably.
            if (parameterTypes == null || parameterTypes.Length == 0)
            {
                method = this.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .FirstOrDefault(x => x.Name == methodName && x.GetCustomAttribute<RequestMethodAttribute>() != null);
            }
            else
            {
                // An exact signature match may lack the attribute, which is checked below.
                method = this.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                    null, parameterTypes, null);
            }
            if (method == null)
            {
                throw new MissingMethodException(this.GetType().FullName, methodName);
            }

            var methodAttribute = method.GetCustomAttribute<RequestMethodAttribute>();
            if (methodAttribute == null)
            {
                throw new InvalidOperationException(string.Format("The method {0} has no RequestMethod attribute.", methodName));
            }

            var request = new JsonRequest(methodAttribute.Execmode, methodAttribute.Method);
            foreach (var parameterAttribute in method.GetCustomAttributes<RequestParameterAttribute>())
            {
                // Values start as null for the caller to fill. The indexer is used, so a repeated
                // parameter name gives one key instead of throwing.
                request.PARAMETER[parameterAttribute.Name] = null;
            }
            return request;
        }

        /// <summary>
        /// Sets the credential parameters (Username, Password, DeviceId) of the request.
        /// </summary>

        protected void SetCredentialParameters(JsonRequest request, IServiceCredentials credentials)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }
            // Null credentials leave any existing Username, Password and DeviceId values
            // untouched.
            if (credentials == null)
            {
                return;
            }
            request.PARAMETER[JsonRequest.PARAM_USERNAME] = credentials.User;
            request.PARAMETER[JsonRequest.PARAM_PASSWORD] = credentials.Password;
            request.PARAMETER[JsonRequest.PARAM_DEVICEID] = credentials.DeviceId;
        }
    }
}
