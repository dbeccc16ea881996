/*
 * Adds the raw bytes of an image to the ResponseInfo inherited from Response.
 */
namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class PatientImageResponse : Response
    {
        public byte[] Image { get; set; }
    }//end PatientImageResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
