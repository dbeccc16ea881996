namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Login information for accessing the service.
    /// </summary>
    
    public interface IServiceCredentials
    {
        string User { get; set; }
        string Password { get; set; }
        /// <summary>
        /// The device id belongs to the credentials, not the connection, so every call taking
        /// credentials carries it.
        /// </summary>
        string DeviceId { get; set; }
    }
}
