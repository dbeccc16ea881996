namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Generic location-service allowing to get latitude/longitude/formatted
    /// address from a given location-string: Windows-DLL, Android-Java,
    /// iOS-Objective-C provides this information.
    /// </summary>

    public interface ILocation
    {
        double Latitude { get; }
        double Longitude { get; }
        /// <summary>
        /// Address text as the platform returns it, which may differ from the string that was
        /// queried.
        /// </summary>
        string FormattedAddress { get; }
    }
}
