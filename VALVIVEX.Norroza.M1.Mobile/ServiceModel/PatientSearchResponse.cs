/*
 * Carries an array of PatientTag beside the ResponseInfo that Response supplies.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class PatientSearchResponse : Response
    {
        public PatientTag[] PatientTags { get; set; }
    }//end PatientSearchResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
