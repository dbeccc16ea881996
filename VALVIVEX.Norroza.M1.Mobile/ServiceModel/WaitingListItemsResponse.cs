/*
 * Carries an array of WaitingListItem next to the ResponseInfo inherited from Response.
 */
using VALVIVEX.Norroza.M1.Mobile.ClientModel;

namespace VALVIVEX.Norroza.M1.Mobile.ServiceModel
{
    public class WaitingListItemsResponse : Response
    {
        public WaitingListItem[] WaitingListItems { get; set; }
    }//end WaitingListItemsResponse
}//end VALVIVEX.Norroza.M1.Mobile.ServiceModel
