namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    using ClientModel;
    using ClientModel.Statistic;
    using Annotations;

    /// <summary>
    /// Interface for getting statistics from server.
    /// </summary>

    public interface IStatisticService : IMobileApi
    {
        /// <summary>
        /// These repeat IDataService's login, activation and practice calls, because the two
        /// interfaces share only IMobileApi. The signatures match, so a class implementing both can
        /// serve each pair with one public method.
        /// </summary>
        ValidateResponse ValidateUser(IServiceConnection connection,
            IServiceCredentials credentials);

        ActivateResponse Activate(IServiceConnection connection,
            string deviceId, string deviceName, params string[] moduleIds);
        PracticesResponse GetPractices(IServiceConnection connection,
            IServiceCredentials credentials);

        /// <summary>
        /// Get user configurations (current station, current day)
        /// </summary>

        UserConfigurationInfoResponse GetUserConfigurationInfos(
            IServiceConnection connection,
            IServiceCredentials credentials);

        /// <summary>
        /// Get statistic information structure - We cache that info locally!
        /// </summary>

        StatisticInfoResponse GetStatistics(
            IServiceConnection connection,
            IServiceCredentials credentials);

        /// <summary>
        /// Get date of given statistic.
        /// </summary>

        StatisticDataResponse GetStatisticData(
            IServiceConnection connection,
            IServiceCredentials credentials,
            StatisticSettings settings);
    }
}
