/*
 * Adds an array of Practice to the error code and texts inherited from Response.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class PracticesResponse : Response
    {
        public Practice[] Practices { get; set; }
    }//end PracticesResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
