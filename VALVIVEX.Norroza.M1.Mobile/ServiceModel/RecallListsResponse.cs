/*
 * Adds an array of RecallList to the ResponseInfo that each Response carries.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class RecallListsResponse : Response
    {
        public RecallList[] RecallLists { get; set; }
    }//end RecallListsResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
