/*
 * Exposes version 1 of the statistic API as a proxy implementing IStatisticService. Activation,
 * practice, user configuration and user validation calls go unchanged to an internal EServiceProxy
 * instance. The two statistic calls build their own JSON requests instead. Those requests are
 * created once in the constructor from each method's attributes and then reused: every call writes
 * the credentials into the cached request, plus the serialized settings for statistic data. It
 * then sends the JSON text through the connection and converts the reply with StatisticConverter
 * using the connection's server time zone.
 */
using Newtonsoft.Json;

namespace EServiceProxy
{
    using VALVIVEX.Norroza.M1.Mobile.ServiceModel;
    using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations;
    using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Json;
    using VALVIVEX.Norroza.M1.Mobile.ClientModel;
    using VALVIVEX.Norroza.M1.Mobile.ClientModel.Annotations;
    using VALVIVEX.Norroza.M1.Mobile.ServiceModel.Annotations.Code;

    [MobileApi("StatisticAPI")]
    public class EServiceStatisticProxy : MobileApiBase, IStatisticService
    {
        /// <summary>
        /// Created per proxy instance. Only the four forwarded calls use it, so their behaviour and
        /// responses come entirely from EServiceProxy.
        /// </summary>
        private EServiceProxy dataService;

        /// <summary>
        /// One instance is shared by every GetStatistics call on this proxy. Each call overwrites
        /// the credential parameters on it before sending.
        /// </summary>
        private JsonRequest getStatisticsRequest;
        /// <summary>
        /// Shared in the same way by every GetStatisticData call. Each call also replaces the
        /// "Settings" parameter.
        /// </summary>
        private JsonRequest getStatisticDataRequest;

        public EServiceStatisticProxy()
            : base(new ApiInfo("StatisticAPI", 1))
        {
            this.dataService = new EServiceProxy();

            // The requests are built from the attributes on the named methods, so nameof keeps the
            // lookup in step if a method is renamed.
            this.getStatisticsRequest = CreateJsonRequestFromMethodAttributes(nameof(GetStatistics));
            this.getStatisticDataRequest = CreateJsonRequestFromMethodAttributes(nameof(GetStatisticData));
        }

        [RequestMethod(HttpRequestMethod.GET, "Activation")]
        [Changelog(1)]
        [RequestReturnValue(1, "ACTIVATION", typeof(Activation[]))]
        [RequestReturnValue(1, "SUPPORTEDAPIS", typeof(ApiInfo[]))]
        [RequestParameter(1, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "DeviceName", typeof(string), Required.Always)]
        [RequestParameter(1, "ModuleId", typeof(string), Required.Always)]
        public ActivateResponse Activate(IServiceConnection connection, string deviceId, string deviceName, params string[] moduleIds)
        {
            // moduleIds is passed through as the params array. A call that lists no module ids
            // passes an empty array, not null.
            return this.dataService.Activate(connection, deviceId, deviceName, moduleIds);
        }

        [RequestMethod(HttpRequestMethod.GET, "Practices")]
        [Changelog(1)]
        [RequestReturnValue(1, "PRACTICES", typeof(Practice[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(1, "DeviceId", typeof(string), Required.Always)]
        public PracticesResponse GetPractices(IServiceConnection connection, IServiceCredentials credentials)
        {
            return this.dataService.GetPractices(connection, credentials);
        }


        [RequestMethod(HttpRequestMethod.GET, "EmployeeConfiguration", Remarks = "Different things (like data representation and text modules) depend on user configurations. Not all systems support user configurations. In this case, it is recommended to return a single record (with ID=0/NAME=Default for example) and always refer to this id in all other entities where it is needed.")]
        [Changelog(1)]
        [RequestReturnValue(1, "EMPLOYEECONFIGURATION", typeof(UserConfigurationInfo[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(1, "DeviceId", typeof(string), Required.Always)]
        
        public UserConfigurationInfoResponse GetUserConfigurationInfos(IServiceConnection connection, IServiceCredentials credentials)
        {
            return this.dataService.GetUserConfigurationInfos(connection, credentials);
        }

        [RequestMethod(HttpRequestMethod.GET, "ValidateUser")]
        [Changelog(1)]
        [RequestReturnValue(1, "VALIDATEUSER", typeof(bool))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(1, "DeviceId", typeof(string), Required.Always)]
        public ValidateResponse ValidateUser(IServiceConnection connection, IServiceCredentials credentials)
        {
            return this.dataService.ValidateUser(connection, credentials);
        }

        [RequestMethod(HttpRequestMethod.GET, "Statistics")]
        [Changelog(1)]
        [RequestReturnValue(1, "STATISTICS", typeof(VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.StatisticInfo[]))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(1, "DeviceId", typeof(string), Required.Always)]
        public VALVIVEX.Norroza.M1.Mobile.ServiceModel.StatisticInfoResponse GetStatistics(IServiceConnection connection, IServiceCredentials credentials)
        {
            // This is a reference to the cached field, not a copy, so values set below remain on
            // it after the call returns.
            JsonRequest jsonRequest = this.getStatisticsRequest;
            base.SetCredentialParameters(jsonRequest, credentials);

            // The JSON text is produced after the credentials are set, so it carries this call's
            // values. The reply string and the server time zone both go to the converter, which
            // builds the typed response.
            return StatisticConverter.JsonToStatisticInfoResponse(connection.SendCommand(jsonRequest.ToJSONString()), connection.ServerTimeZone);
        }

        [RequestMethod(HttpRequestMethod.GET, "StatisticData")]
        [Changelog(1)]
        [RequestReturnValue(1, "STATISTICDATA", typeof(VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.StatisticData))]
        [RequestParameter(1, "Username", typeof(string), Required.Always)]
        [RequestParameter(1, "Password", typeof(string), Required.Always)]
        [RequestParameter(1, "DeviceId", typeof(string), Required.Always)]
        [RequestParameter(1, "Settings", typeof(VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.StatisticSettings), Required.Always)]
        public VALVIVEX.Norroza.M1.Mobile.ServiceModel.StatisticDataResponse GetStatisticData(IServiceConnection connection, IServiceCredentials credentials, VALVIVEX.Norroza.M1.Mobile.ClientModel.Statistic.StatisticSettings settings)
        {
            // Same shared request object as the field, so anything written here persists into the
            // next GetStatisticData call until overwritten.
            JsonRequest jsonRequest = this.getStatisticDataRequest;
            base.SetCredentialParameters(jsonRequest, credentials);

            // Settings is turned into a JSON object with Json.NET's default serialization, so its
            // public members become nested fields under the "Settings" key.
            jsonRequest.PARAMETER["Settings"] = Newtonsoft.Json.Linq.JObject.FromObject(settings);

            return StatisticConverter.JsonToStatisticDataResponse(connection.SendCommand(jsonRequest.ToJSONString()), connection.ServerTimeZone);
        }
    }
}
