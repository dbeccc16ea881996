/*
 * Pairs the inherited ResponseInfo with an array of UserConfigurationInfo, exposed as
 * UserConfigurations.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class UserConfigurationInfoResponse : Response
    {
        public UserConfigurationInfo[] UserConfigurations { get; set; }
    }//end UserConfigurationInfoResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
