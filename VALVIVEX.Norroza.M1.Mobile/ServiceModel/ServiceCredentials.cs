namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Login information for accessing the service.
    /// </summary>

    public class ServiceCredentials : IServiceCredentials
    {
        public string User { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Sent alongside user and password to identify the device at login.
        /// </summary>
        public string DeviceId { get; set; }
    }
}
