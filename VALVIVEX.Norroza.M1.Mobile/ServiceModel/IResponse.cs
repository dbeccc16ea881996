/*
 * Lets a response carry ResponseInfo metadata that callers can read and replace.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public interface IResponse
    {
        ResponseInfo ResponseInfo { get; set; }
    }
}
