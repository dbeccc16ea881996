/*
 * Extends Response, whose ResponseInfo holds error code, error texts and JSON DATA, with three
 * typed arrays for the result.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class PatientFileResponse : Response
    {
        public PatientFileEntry[] PatientFileEntries { get; set; }

        /// <summary>
        /// ImportantData uses the same PatientFileEntry type as PatientFileEntries.
        /// </summary>
        public PatientFileEntry[] ImportantData { get; set; }

        public LongTermMedication[] LongTermMedications { get; set; }
    }//end PatientFileResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
