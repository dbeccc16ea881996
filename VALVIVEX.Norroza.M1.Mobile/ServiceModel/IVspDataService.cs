namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    /// <summary>
    /// Interface to retrieve VSP data
    /// </summary>

    public interface IVspDataService
    {
        /// <summary>
        /// Takes no connection or credentials, unlike the other service interfaces.
        /// </summary>
        VspDataResponse GetVspData(string zipCode, string companySearchToken);
    }
}
