/*
 * Adds an array of PatientFileType to the ResponseInfo that every Response carries.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class PatientFileTypesResponse : Response
    {
        public PatientFileType[] PatientFileTypes { get; set; }
    }//end PatientFileTypesResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
