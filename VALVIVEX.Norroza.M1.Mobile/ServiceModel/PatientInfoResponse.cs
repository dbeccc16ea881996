/*
 * Pairs the inherited ResponseInfo with a single PatientInfo, exposed as Patient.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class PatientInfoResponse : Response
    {
        public PatientInfo Patient { get; set; }
    }//end PatientInfoResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
