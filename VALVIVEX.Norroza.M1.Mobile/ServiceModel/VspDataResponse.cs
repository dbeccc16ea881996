/*
 * Holds the VspData array that the example lists entry by entry.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class VspDataResponse : Response
    {
        public VspData[] VspData { get; set; }
    }//end VspDataResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
