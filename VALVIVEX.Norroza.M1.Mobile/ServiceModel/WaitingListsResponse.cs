/*
 * Adds an array of WaitingList to the error code and texts of Response.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class WaitingListsResponse : Response
    {
        public WaitingList[] WaitingLists { get; set; }
    }//end WaitingListsResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
