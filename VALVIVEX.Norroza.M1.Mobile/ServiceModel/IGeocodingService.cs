/*
 * Turns an address string into an IEncodingResult holding a location or a fault.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public interface IGeocodingService
    {
        IEncodingResult Encode(string address);
    }
}
