/*
 * Response holding a list of activations and an array of supported API infos.
 */
using System.Collections.Generic;
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class ActivateResponse : Response
    {
        public ActivateResponse()
        {
            // Activations starts as an empty list, while SupportedApis stays null until set.
            this.Activations = new List<Activation>();
        }

        public List<Activation> Activations { get; set; }

        public ApiInfo[] SupportedApis { get; set; }
    }//end ActivateResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
