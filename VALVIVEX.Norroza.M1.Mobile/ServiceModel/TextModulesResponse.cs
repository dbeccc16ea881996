/*
 * Adds an array of TextModule to the ResponseInfo inherited from Response.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class TextModulesResponse : Response
    {
        public TextModule[] TextModules { get; set; }
    }//end TextModulesResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
